// Stand-in for the FMOD low-level API types the game uses (see README): FMOD.RESULT, FMOD.GUID,
// FMOD.VECTOR and FMOD.ATTRIBUTES_3D. Plain data; no sound is played.
namespace FMOD
{
	public enum RESULT
	{
		OK,
		ERR_INVALID_HANDLE,
	}

	/// <summary>A 128-bit id; written as FMOD Studio names its metadata files: "{xxxxxxxx-xxxx-…}".</summary>
	public struct GUID
	{
		public int Data1;
		public int Data2;
		public int Data3;
		public int Data4;

		public GUID(System.Guid guid)
		{
			byte[] b = guid.ToByteArray();
			Data1 = System.BitConverter.ToInt32(b, 0);
			Data2 = System.BitConverter.ToInt32(b, 4);
			Data3 = System.BitConverter.ToInt32(b, 8);
			Data4 = System.BitConverter.ToInt32(b, 12);
		}

		public System.Guid ToSystemGuid()
		{
			byte[] b = new byte[16];
			System.BitConverter.GetBytes(Data1).CopyTo(b, 0);
			System.BitConverter.GetBytes(Data2).CopyTo(b, 4);
			System.BitConverter.GetBytes(Data3).CopyTo(b, 8);
			System.BitConverter.GetBytes(Data4).CopyTo(b, 12);
			return new System.Guid(b);
		}

		public override string ToString()
		{
			return ToSystemGuid().ToString("B");
		}
	}

	public struct VECTOR
	{
		public float x;
		public float y;
		public float z;
	}

	public struct ATTRIBUTES_3D
	{
		public VECTOR position;
		public VECTOR forward;
		public VECTOR up;
	}
}
