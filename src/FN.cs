/*
 * Static helpers for the game: HSL color conversion, heading and pitch angles from positions, a
 * pooled object factory, struct marshaling, byte-limited UTF-8 truncation, encrypted PlayerPrefs
 * storage, camera visibility tests, file saving and date helpers. For pooling, CreateGameObject
 * goes through FindObjectList, which reuses an instance parked in m_DeleteObjectList for the same
 * prefab or else instantiates one and records it in m_ObjectList. DestroyObject moves tracked
 * instances back into the pool instead of destroying them. ObjectListClear, called by MoveScene
 * before loading a level, destroys both sets. The camera tests need MainCamera, MainCameraTrans
 * and MainCamerFar to be set by other code first.
 */
using UnityEngine;
using System.Text;
using System.Runtime.InteropServices;
using System;
using System.IO;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using System.Security.Cryptography;

public class FN : MonoBehaviour
{	
	public static string DataPath = Application.persistentDataPath;

	/// <summary>
	/// Added to DateTime.Now by WebServerTime; it defaults to zero, so WebServerTime returns local
	/// time until the offset is set.
	/// </summary>
	public static TimeSpan WebSererDeff;

	internal static ushort MONSTER_MOB;


	public static DateTime WebServerTime()
	{
		return DateTime.Now + WebSererDeff;
	}
		

	public static void GetAccount()
	{
	}
		
	//색상
	private static float HueToRGB(float f1, float f2, float hue)
	{
		// Wraps hue into 0..1 once, which covers the hue ± 1/3 that HSLToRGB passes. The bands
		// then give a ramp from f1 up to f2 in the first sixth, f2 up to one half, a ramp back
		// down to f1 by two thirds, and f1 after that.
		if (hue < 0.0f)
			hue += 1.0f;
		else if (hue > 1.0f)
			hue -= 1.0f;

		float res;

		if ((6.0f * hue) < 1.0f)
			res = f1 + (f2 - f1) * 6.0f * hue;
		else if ((2.0f * hue) < 1.0f)
			res = f2;
		else if ((3.0f * hue) < 2.0f)
			res = f1 + (f2 - f1) * ((2.0f / 3.0f) - hue) * 6.0f;
		else
			res = f1;

		return res;
	}
	//HSL To RGB
	public static Vector3 HSLToRGB(Vector3 hsl)
	{
		// Components are x = hue, y = saturation and z = lightness, all in 0..1, and the output
		// RGB is in 0..1. Zero saturation gives a grey equal to the lightness.
		Vector3 rgb = Vector3.zero;

		// HSL -> RGB

		if (hsl.y == 0.0f)
			rgb = new Vector3(hsl.z, hsl.z, hsl.z);
		else
		{
			float f2;

			// f2 is the highest channel value and f1 the lowest. Example: (0, 1, 0.5) gives f2 = 1
			// and f1 = 0. Red samples hue 1/3, which lands in the f2 band, and blue wraps to 2/3,
			// which gives f1, so the result is (1, 0, 0).
			if (hsl.z < 0.5f)
				f2 = hsl.z * (1.0f + hsl.y);
			else
				f2 = hsl.z + hsl.y - hsl.y * hsl.z;

			float f1 = 2.0f * hsl.z - f2;

			rgb.x = HueToRGB(f1, f2, hsl.x + (1.0f / 3.0f));
			rgb.y = HueToRGB(f1, f2, hsl.x);
			rgb.z = HueToRGB(f1, f2, hsl.x - (1.0f / 3.0f));
		}
		return rgb;
	}
	//=================각도 
	public static Vector3 GetViewAngle360(Vector3 src, Vector3 dest)
	{
		// Yaw in degrees in the XZ plane, measured from +X toward +Z, then shifted by -90. For
		// example, dest straight along +Z from src gives atan2 = 90, so the returned y is 0.
		Vector3 angle = dest - src;
		float g1_tan = Mathf.Atan2(angle.z, angle.x) / Mathf.PI * 180.0f;

		return new Vector3(0, g1_tan - 90, 0);//항상 y축 회전이므로 변하는 부분만 리턴
	}
	//미사일 쏠때는 방향+피치가 필요하다.  피치는 상하회전값 
	public static Vector3 GetViewMissileAngle360(Vector3 src, Vector3 dest)
	{
		// Pitch comes from the rise over the horizontal distance, and yaw from the XZ plane plus
		// 90. Example: dest one unit up and one unit along +X gives (45, 90, 0).
		Vector3 diraction = dest - src;
		Vector2 vec2dest = new Vector2(diraction.x, diraction.z);

		float g1_tan = Mathf.Atan2(diraction.z, diraction.x) / Mathf.PI * 180.0f;
		float g1_1tan = Mathf.Atan2(diraction.y, vec2dest.magnitude) / Mathf.PI * 180.0f;

		//90도 각도 수정,
		return new Vector3(g1_1tan, g1_tan + 90.0f, 0);
	}

	public static float GetViewAngle360(Vector2 src, Vector2 dest)
	{
		Vector2 angle = dest - src;
		// Raw atan2 angle in degrees, in the range -180..180, with no offset.
		float g1_tan = Mathf.Atan2(angle.y, angle.x) / Mathf.PI * 180.0f;

		return g1_tan;
	}
	public static Vector3 GetViewMissileAngle(Vector3 src, Vector3 dest)
	{
		Vector3 diraction = dest - src;

		// Both values are in half-turns rather than degrees (atan2 divided by PI, so -1..1). The
		// pitch uses the full 3D length, not the horizontal length used by GetViewMissileAngle360.
		float g1_tan = Mathf.Atan2(diraction.z, diraction.x) / Mathf.PI ;
		float g1_1tan = Mathf.Atan2(diraction.y, diraction.magnitude) / Mathf.PI ;

		return new Vector3(g1_1tan, g1_tan, 0);
	}

	public static Vector3 GetAngle360ToDiraion(Vector3 src,Vector3 dest)
	{
		Vector3 angle = dest - src;
		// Same yaw as GetViewAngle360 but without the -90 shift, so it matches the float overloads
		// below that turn an angle back into a direction.
		float g1_tan = Mathf.Atan2(angle.z, angle.x) / Mathf.PI * 180.0f;

		return new Vector3(0, g1_tan, 0);//항상 y축 회전이므로 변하는 부분만 리턴
	}
	//각도 0~360을 방향으로 바꾸어준다
	public static Vector3 GetAngle360ToDiraion(float angle)
	{
		// Follows the same convention as above: 0 degrees gives (1,0,0) and 90 gives (0,0,1). The
		// result has unit length in the XZ plane and y is always 0.
		angle = angle / 180.0f * Mathf.PI;
		Vector3 v3Diraion;
		v3Diraion.y = 0;
		v3Diraion.x = (float)Math.Cos(angle);
		v3Diraion.z = (float)Math.Sin(angle);
		return v3Diraion;
	}
	//각도와 길이를 이용해서 방향으로 바꾸어준다.
	public static Vector3 GetAngle360ToDiraion(float angle,float len)
	{
		angle = angle / 180.0f * Mathf.PI;
		Vector3 v3Diraion;
		v3Diraion.y = 0;
		v3Diraion.x = (float)Math.Cos(angle);
		v3Diraion.z = (float)Math.Sin(angle);
		// Example: 180 degrees with len 2 gives about (-2, 0, 0).
		return v3Diraion*len;
	}
		
	//공기계 유니티 다른 씬으로 이동
	public static void MoveScene(string scene)
	{
		// Clears first, so every tracked object, pooled or active, is destroyed before the new
		// level loads.
		ObjectListClear();
		Application.LoadLevel(scene);
	}
	//=================================================각종 유틸 함수들
	//오브젝트 리스트 초기화
	public static void ObjectListClear()
	{
		List<string> removeCharacterList = new List<string>();

		foreach (var entry in m_ObjectList)
		{
			// Objects already destroyed elsewhere compare equal to null under Unity's equality and
			// are skipped.
			if (entry.Value.Object == null)
				continue;
			GameObject.Destroy(entry.Value.Object);
		}
		m_ObjectList.Clear();
		foreach (var value in m_DeleteObjectList)
		{
			var entrys = value.Value;
			for (var iLoop = 0; iLoop < entrys.Count; ++iLoop)
			{
				if (entrys[iLoop].Object == null)
					continue;
				Destroy(entrys[iLoop].Object);
			}
			entrys.Clear();
		}
		m_DeleteObjectList.Clear();
		Resources.UnloadUnusedAssets();
		GC.Collect();
	}

	//오브젝트 리스트 관리
	static Dictionary<GameObject, GameObjectList> m_ObjectList = new Dictionary<GameObject, GameObjectList>();
	/// <summary>
	/// Pool of inactive instances keyed by their source prefab, while m_ObjectList holds active
	/// tracked instances keyed by the instance itself. Each instance moves between the two, so it
	/// sits in at most one of them.
	/// </summary>
	static Dictionary<UnityEngine.Object, List<GameObjectList>> m_DeleteObjectList = new Dictionary<UnityEngine.Object, List<GameObjectList>>();

	public class GameObjectList
	{
		/// <summary>
		/// Prefab the instance was made from; DestroyObject uses it as the pool key.
		/// </summary>
		public UnityEngine.Object key;
		public GameObject Object;
		public ResourcesActive Active;
		public Transform Trans;
	}

	/// <summary>
	/// Looks for pooled entries for obj, dropping any whose transform is gone, then positions the
	/// reused entry and moves it back to m_ObjectList. Otherwise it instantiates a new copy. With
	/// bDontDestroy the copy gets no ResourcesActive and is not tracked, so DestroyObject later
	/// destroys it outright.
	/// </summary>
	private static GameObject FindObjectList(UnityEngine.Object obj, Vector3 pos, bool bDontDestroy)
	{
		if (m_DeleteObjectList.ContainsKey(obj) == true)
		{
			var Objects = m_DeleteObjectList[obj];
			if (Objects.Count > 0)
			{
				for (int i = 0; i < Objects.Count; ++i)
				{
					var ObjData = Objects[0];
					ObjData.Active.IsActive = true;
					if (ObjData.Trans == null)
					{
						Objects.Remove(Objects[0]);
						continue;
					}
					ObjData.Trans.localPosition = pos;
					Objects.Remove(ObjData);
					m_ObjectList.Add(ObjData.Object, ObjData);

					return ObjData.Object;
				}
			}
		}

		var instObject = new GameObjectList();
		instObject.Object = Instantiate(obj, pos, Quaternion.identity) as GameObject;
		instObject.key = obj;
		instObject.Trans = instObject.Object.transform;
		if (bDontDestroy == false)
		{
			instObject.Active = instObject.Object.AddComponent<ResourcesActive>();
			instObject.Active.IsActive = true;
			m_ObjectList.Add(instObject.Object, instObject);
		}

		return instObject.Object;
	}

	/// <summary>
	/// Tracked instances are deactivated, unparented and parked in the pool under their prefab key;
	/// anything untracked is destroyed normally. With child true, children are handled first, in
	/// reverse order, because unparenting a child shifts the indices still to be visited.
	/// </summary>
	public static void DestroyObject(GameObject gameobject, bool child = false)
	{
		if (gameobject == null)
			return;
		if (child == true)
		{
			for (int i = gameobject.transform.childCount - 1; i >= 0; i--)
			{
				Transform trans = gameobject.transform.GetChild(i);
				DestroyObject(trans.gameObject);
			}
		}

		if (m_ObjectList.ContainsKey(gameobject) == true)
		{
			var delObject = m_ObjectList[gameobject];
			if (delObject.Object == gameobject)
			{
				delObject.Active.IsActive = false;
				// Unparenting keeps the pooled object from being destroyed along with its old
				// parent.
				delObject.Trans.parent = null;
				gameobject.SetActive(false);

				if (m_DeleteObjectList.ContainsKey(delObject.key) == false)
				{
					m_DeleteObjectList[delObject.key] = new List<GameObjectList>();
				}
				m_DeleteObjectList[delObject.key].Add(delObject);
				m_ObjectList.Remove(gameobject);
				return;
			}
		}


		GameObject.Destroy(gameobject);
	}


	/// <summary>
	/// With a root, the instance is fetched at the origin and then placed at pos relative to the
	/// root; without one, pos is world space. In both cases scale is reset to one and rotation set
	/// to _Angle, since reused instances keep their old values.
	/// </summary>
	public static GameObject CreateGameObject(Transform _Root, UnityEngine.Object obj, Vector3 pos, Vector3 _Angle, bool bDontDestroy = false)
	{
		GameObject instObject = null;
		Transform childTrans = null;
		if (_Root != null)
		{
			instObject = FindObjectList(obj, Vector3.zero, bDontDestroy);
			childTrans = instObject.transform;
			childTrans.parent = _Root;
			childTrans.localPosition = pos;
			instObject.SetActive(true);
		}
		else
		{
			instObject = FindObjectList(obj, pos, bDontDestroy);
			childTrans = instObject.transform;
			instObject.SetActive(true);
		}

		childTrans.localScale = Vector3.one;
		childTrans.localEulerAngles = _Angle;

		return instObject;
	}

	/// <summary>
	/// Prefixed to each Log line and incremented on every call; it is never reset.
	/// </summary>
	static int logcnt = 0;

	public static void Log(object message)
	{
			UnityEngine.Debug.LogWarning(string.Format("{0} {1} {2}", logcnt, DateTime.Now.ToString("HH:mm:ss:"), message));
			logcnt++;
	}

	//Trans 복사 
	public static void CopyTransform(Transform src, Transform dest)
	{
		if (src != null && dest != null)
		{
			dest.localPosition = src.localPosition;
			dest.localRotation = src.localRotation;
			dest.localScale = src.localScale;
		}
	}

	// 초기화
	public static void NewStruct<T>(ref T st)
	{
		// Fills st with all-zero bytes by marshaling a zeroed unmanaged buffer back into T, so T
		// must be a marshalable type.
		int size = Marshal.SizeOf(typeof(T));

		byte[] _data = new byte[ size ];

		IntPtr _StructPtr = Marshal.AllocHGlobal( size );
		Marshal.Copy( _data, 0, _StructPtr, size );

		st = (T)Marshal.PtrToStructure( _StructPtr, typeof(T) );

		Marshal.FreeHGlobal( _StructPtr );

		_data = null;
	}
	// 값 복사
	public static void CopyStruct<T>(ref T st, ref T value)
	{
		// Copies value into st through unmanaged memory and back, and frees the buffer afterward.
		int size= Marshal.SizeOf(typeof(T));
		IntPtr pMem=Marshal.AllocHGlobal(size);
		Marshal.StructureToPtr(value,pMem,false);  
		st = (T)Marshal.PtrToStructure(pMem, typeof(T));

		Marshal.FreeHGlobal(pMem);
	}
	//Vector3 서버 조정 
	public static Vector3 ChangeShortFloat(Vector3 value)
	{
		// Scales by 100 and truncates to short, so two decimals become whole units; for example,
		// 1.237 becomes 123.
		short fx = (short)(value.x * 100f);
		short fy = (short)(value.y * 100f);
		short fz = (short)(value.z * 100f);

		return new Vector3(fx, fy, fz);
	}
	//바이트 문자열 집어넣기
	static public void CopyStringByteData(ref byte[] data, string str)
	{
		//2번 null 문자 예약  
		int max_len = data.Length - 2;
		// Adds one character at a time, counting its UTF-8 bytes capped at 3, and keeps the
		// longest prefix that fits in max_len. Example: a 10-byte buffer gives max_len 8, so
		// "abcdefghij" keeps "abcdefgh".
		string resultString = string.Empty;
		string lastString = string.Empty;
		int _Len = 0;
		for (int i = 0; i < str.Length; i++)
		{
			string _Str = str.Substring(i, 1);
			resultString += _Str;
			_Len += Mathf.Min(System.Text.Encoding.UTF8.GetByteCount(_Str), 3);
			if (_Len > max_len)
				break;
			lastString = resultString;
		}
		byte[] _StrData = System.Text.Encoding.UTF8.GetBytes(lastString);
		int i_Len = _StrData.Length;

		// Keeps at least one trailing zero byte; the loop below zero-fills everything after the
		// copied text.
		if (i_Len >= data.Length)
			i_Len = data.Length - 1;

		for (int i = 0; i < i_Len; i++)
			data[i] = _StrData[i];

		for (int i = i_Len; i < data.Length; i++)
			data[i] = 0;
	}

	//==================PlayerPrefs 보안
	public static string GetString(string _key)
	{
		// Mirrors SetString. The PlayerPrefs key is the MD5 of _key read back as a UTF-8 string,
		// and the 3DES key is the MD5 of the device identifier, so stored values depend on that
		// identifier.
		MD5 keyGen = new MD5CryptoServiceProvider();
		byte[] keyMaterial = keyGen.ComputeHash(Encoding.UTF8.GetBytes(SystemInfo.deviceUniqueIdentifier));

		// MD5-hash the key used to enc/decrypt the hashtable
		MD5 hasher = MD5.Create();
		byte[] hash = hasher.ComputeHash(Encoding.UTF8.GetBytes(_key));

		string hashKey = Encoding.UTF8.GetString(hash);

		string _Data = PlayerPrefs.GetString(hashKey);

		// A missing key reads as an empty string and is returned without decrypting.
		if (_Data.Equals(string.Empty) == true)
			return string.Empty;

		// Stored as Base64; TransformFinalBlock also removes the padding added when encrypting.
		byte[] encryptedData = Convert.FromBase64String(_Data);

		TripleDES tripleCSP = new TripleDESCryptoServiceProvider();
		tripleCSP.Key = keyMaterial;
		tripleCSP.Mode = CipherMode.ECB;

		ICryptoTransform transform = tripleCSP.CreateDecryptor();

		byte[] result = transform.TransformFinalBlock(encryptedData, 0, encryptedData.Length);

		string dataString = Encoding.UTF8.GetString(result);
		return dataString;
	}

	public static void SetString(string _key, string _value)
	{
		UnityEngine.Debug.Log("SetString hashKey: " + _key);
		MD5 keyGen = new MD5CryptoServiceProvider();
        byte[] keyMaterial = keyGen.ComputeHash(Encoding.UTF8.GetBytes(SystemInfo.deviceUniqueIdentifier));

        // MD5-hash the key used to enc/decrypt the hashtable
        MD5 hasher = MD5.Create();
        byte[] hash = hasher.ComputeHash(Encoding.UTF8.GetBytes(_key));

        string hashKey = Encoding.UTF8.GetString(hash);

        // Encrypts the UTF-8 bytes with 3DES in ECB mode, then Base64-encodes the result so it
        // fits a PlayerPrefs string.
        byte[] _PlainData = Encoding.UTF8.GetBytes(_value);

        TripleDES tripleCSP = new TripleDESCryptoServiceProvider();
        tripleCSP.Key = keyMaterial;
        tripleCSP.Mode = CipherMode.ECB;

        ICryptoTransform transform = tripleCSP.CreateEncryptor();
        byte[] encData = transform.TransformFinalBlock(_PlainData, 0, _PlainData.Length);


        string enString = Convert.ToBase64String(encData);

        // encrypt key string to byte arry and base64
        // encrypt value data to triple 
        // plyaerPrefs save

        PlayerPrefs.SetString(hashKey, enString);
    }



	/// <summary>
	/// Returns sVal unchanged when its UTF-8 length is below iByteLength. Otherwise it uses the
	/// same capped per-character count as CopyStringByteData; for example, "abcdef" with a limit of
	/// 4 returns "abcd".
	/// </summary>
	public static string StringCut(string sVal, int iByteLength)
	{
		byte[] StrBytes = Encoding.UTF8.GetBytes(sVal);
		// 일단 길이가 넘어서기 전엔 그냥 보냄
		if (StrBytes.Length < iByteLength)
		{
			return sVal;
		}

		string tmpStr = string.Empty;
		string lastStr = string.Empty;

		int tLen = 0;
		for (int i = 0; i < sVal.Length; i++)
		{
			string tStr = sVal.Substring(i, 1);
			// length 를 조사하며 한문자씩 넣어준다.
			tmpStr += tStr;
			tLen += Mathf.Min(Encoding.UTF8.GetByteCount(tStr), 3);

			if (tLen > iByteLength) break;
			lastStr = tmpStr;
		}

		StrBytes = Encoding.UTF8.GetBytes(lastStr);
		return lastStr;
	}
		
	//==================
	public static Vector3 MoveDirectionPos(float angle, Vector3 src, Vector3 dest)
	{
		// Rotates dest around src in the XZ plane by angle degrees, from +X toward +Z. The
		// result's y is src.y, so dest's height is dropped. Example: src at the origin, dest
		// (1,0,0) and angle 90 give about (0,0,1).
		angle = angle / 180.0f * Mathf.PI;

		Vector3 returnpos = Vector3.zero;
		//dest - src; 변경된다
		float _diff_x = dest.x - src.x;
		float _diff_z = dest.z - src.z;

		returnpos.x = _diff_x * Mathf.Cos(angle) - _diff_z * Mathf.Sin(angle);
		returnpos.z = _diff_x * Mathf.Sin(angle) + _diff_z * Mathf.Cos(angle);

		returnpos += src;

		return returnpos;
	}
	//=================================================================

	public static float MainCamerFar = 0;
	public static Camera MainCamera;
	public static Transform MainCameraTrans;
	//===============전방에 위치한 오브젝트가 카메라 시야 안인지 판단하는 함수
	public static bool IsInCamera(Vector3 _pos)
	{
		// Rejects points beyond MainCamerFar first. It then needs a point in front of a
		// perspective camera (any depth for orthographic) and strictly inside the 0..1 viewport.
		// MainCamera and MainCameraTrans must be set.
		var dist = Vector3.Distance(_pos, MainCameraTrans.position);
		if (dist > MainCamerFar)
			return false;
		Vector3 viewportPos = MainCamera.WorldToViewportPoint(_pos);

		if (MainCamera.orthographic || viewportPos.z > 0)
		{
			if (viewportPos.x > 0 && viewportPos.x < 1 && viewportPos.y > 0 && viewportPos.y < 1)
				return true;
		}
            
		return false;
	}
	public static bool IsInCameraAndScreen(Vector3 _pos)
	{
		if (MainCameraTrans == null)
			return false;

		// Horizontal-only test: within MainCamerFar, it turns the XZ angle between the point and
		// the camera into 0..360, subtracts the camera's yaw, and accepts results below 180, which
		// is one half-plane around the camera.
		var pl_dist = Vector3.Distance(_pos, MainCameraTrans.position);
            
		bool bCheck = false;
		if (pl_dist < MainCamerFar)
		{
			var _dir2d = new Vector2(MainCameraTrans.position.x, MainCameraTrans.position.z);
			float fyrot = MainCameraTrans.eulerAngles.y;
			if (fyrot < 0)
			{
				fyrot = fyrot = 360;
			}
			float fDir = -FN.GetViewAngle360(new Vector2(_pos.x, _pos.z), _dir2d);
			if (fDir < 0)
				fDir += 360;
			fDir -= fyrot;
			if (fDir < 0)
				fDir += 360;
			if (fDir < 180)
			{
				bCheck = true;
			}
		}
		return bCheck;
	}

	public static bool IsInCameraDist(Vector3 _pos)
	{
		var dist = Vector3.Distance(_pos, MainCameraTrans.position);
		// Uses a fixed 20-unit radius, independent of MainCamerFar.
		if (dist > 20)
			return false;
		return true;
	}

	//=================================================한 글자씩 있나없나 체크함
	public static bool IsVaildString(string letter)
	{
		// Strips every character outside the allowed ranges (ASCII letters and digits, Latin
		// blocks, Hangul syllables, kana, CJK, Thai and an Arabic supplement) and passes only if
		// nothing was removed. Spaces and ASCII punctuation fail, and an empty string passes.
		string removeText = Regex.Replace(letter, @"[^a-zA-Z0-9\u0180-\u024F\u00A0-\u00FF\u0100-\u017F\uAC00-\uD7A3\u3040-\u309F\u30A0-\u30FF\u31F0-\u31FF\u3400-\u4DBF\u4E00-\u9FBF\uF900-\uFAFF\u3400-\u4DBF\u0E00-\u0E7F\u0750-\u077F\u0750-\u077F\u0E00-\u0E7F]"
		, string.Empty, System.Text.RegularExpressions.RegexOptions.Singleline);

		if (removeText.Equals(letter) == false)
			return false;

		return true;
	}
	//==================================================파일 저장
	public static void SaveTable(byte[] byteData, string folder, string filename)
	{
		// Creates the folder if it is missing and overwrites the file; an empty array still writes
		// an empty file and is only logged. The finally block closes the stream even if Write
		// throws.
		string savePath = DataPath;
		if (System.IO.Directory.Exists(savePath + "/" + folder) == false)
		{
			System.IO.Directory.CreateDirectory(savePath + "/" + folder);
		}

		string path = savePath + "/" + folder + "/" + filename;
		FN.Log("SaveTable Path : " + path);

		FileStream file = new FileStream(path, FileMode.Create, FileAccess.Write);
		try
		{
			file.Seek(0, SeekOrigin.Begin);
			if (byteData.Length == 0)
			{
				FN.Log("BYTE DATA is Zero filename = " + filename);
			}

			file.Write(byteData, 0, byteData.Length);
			file.Flush();
		}
		finally
		{
			file.Close();
			file.Dispose();
		}
		file = null;
		FN.Log("Table = " + filename + " saved!");
	}

	public static bool InternetCheck
	{
		get { return NetworkReachability.NotReachable != Application.internetReachability; }
	}
	//==================================================
	//한국시간 구하기
	public static DateTime DateTime_KoreanUtcNew()
	{
		// Fixed UTC+9 offset, with no daylight-saving adjustment.
		return DateTime.UtcNow.AddHours(9);
	}
	public static int GetWeekValue(DateTime _date)
	{
		var value = 0;
		var localCalendar = System.Globalization.CultureInfo.CurrentCulture.Calendar;

		// Uses the current culture's calendar, with weeks starting Sunday and week 1 beginning on
		// the year's first day, encoded as year*100 + week. A day in week 53 of year Y returns
		// (Y+1)*100 + 1, the same value as the first week of Y+1.
		var weekVal = localCalendar.GetWeekOfYear(_date, System.Globalization.CalendarWeekRule.FirstDay, DayOfWeek.Sunday);
		if (weekVal > 52)
		{
			weekVal = 1;
			value = (_date.Year + 1) * 100 + weekVal;
		}
		else
		{
			value = _date.Year * 100 + weekVal;
		}
		return value;
	}
}
