// Stand-in for the Unity engine's value types (UnityEngine): vectors, rotations, colours,
// rectangles, sprites and textures, with only the members and operators that src/ uses.
// Texture2D hands decoding and JPEG encoding to SkiaSharp.
using System;
using SkiaSharp;

namespace UnityEngine
{
	public struct Vector2
	{
		public float	x, y;

		public Vector2(float fX, float fY)
		{
			x = fX;
			y = fY;
		}

		public static Vector2 operator +(Vector2 a, Vector2 b) { return new Vector2(a.x + b.x, a.y + b.y); }
		public static Vector2 operator -(Vector2 a, Vector2 b) { return new Vector2(a.x - b.x, a.y - b.y); }
		public static implicit operator Vector3(Vector2 v) { return new Vector3(v.x, v.y, 0); }
		public override string ToString() { return "(" + x + ", " + y + ")"; }
	}

	public struct Vector3
	{
		public float	x, y, z;

		public Vector3(float fX, float fY, float fZ)
		{
			x = fX;
			y = fY;
			z = fZ;
		}

		public static Vector3 back { get { return new Vector3(0, 0, -1); } }

		public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
		public static Vector3 operator *(Vector3 a, float f) { return new Vector3(a.x * f, a.y * f, a.z * f); }
		public static implicit operator Vector2(Vector3 v) { return new Vector2(v.x, v.y); }
		public override string ToString() { return "(" + x + ", " + y + ", " + z + ")"; }
	}

	public struct Quaternion
	{
		public float	x, y, z, w;

		public Quaternion(float fX, float fY, float fZ, float fW)
		{
			x = fX;
			y = fY;
			z = fZ;
			w = fW;
		}

		//------------------------------------------------------------------
		// Angles in degrees, applied as the engine does: around Z, then X, then Y.
		public static Quaternion Euler(Vector3 euler)
		{
			return AngleAxis(euler.y, 0, 1, 0) * AngleAxis(euler.x, 1, 0, 0) * AngleAxis(euler.z, 0, 0, 1);
		}

		static Quaternion AngleAxis(float fDegrees, float fX, float fY, float fZ)
		{
			double	dHalf = fDegrees * Math.PI / 360.0;
			float	fSin = (float)Math.Sin(dHalf);
			return new Quaternion(fX * fSin, fY * fSin, fZ * fSin, (float)Math.Cos(dHalf));
		}

		public static Quaternion operator *(Quaternion a, Quaternion b)
		{
			return new Quaternion(
				a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
				a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
				a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
				a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
		}

		//------------------------------------------------------------------
		// Rotates v: q * v * conjugate(q).
		public static Vector3 operator *(Quaternion q, Vector3 v)
		{
			Quaternion	r = q * new Quaternion(v.x, v.y, v.z, 0) * new Quaternion(-q.x, -q.y, -q.z, q.w);
			return new Vector3(r.x, r.y, r.z);
		}
	}

	public static class Mathf
	{
		public static float Max(float a, float b) { return Math.Max(a, b); }
		public static int Min(int a, int b) { return Math.Min(a, b); }
	}

	public struct Color
	{
		public float	r, g, b, a;

		public Color(float fR, float fG, float fB)
		{
			r = fR;
			g = fG;
			b = fB;
			a = 1;
		}

		public static Color black { get { return new Color(0, 0, 0); } }
	}

	public enum FontStyle
	{
		Normal,
		Bold
	}

	public struct Rect
	{
		public float	x, y, width, height;

		public static Rect MinMaxRect(float fXMin, float fYMin, float fXMax, float fYMax)
		{
			return new Rect { x = fXMin, y = fYMin, width = fXMax - fXMin, height = fYMax - fYMin };
		}
	}

	public class Sprite : Object
	{
		public Texture2D	texture	{ get; private set; }
		public Rect			rect	{ get; private set; }

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
		{
			return new Sprite { texture = texture, rect = rect };
		}
	}

	public class Texture2D : Object
	{
		internal SKBitmap	bitmap;

		public Texture2D(int iWidth, int iHeight)
		{
			bitmap = new SKBitmap(iWidth, iHeight);
		}

		public int	width	{ get { return bitmap.Width; } }
		public int	height	{ get { return bitmap.Height; } }

		//------------------------------------------------------------------
		// Decodes JPEG or PNG bytes; the texture takes the image's size.
		public bool LoadImage(byte[] data)
		{
			bitmap = SKBitmap.Decode(data);
			return bitmap != null;
		}

		//------------------------------------------------------------------
		public byte[] EncodeToJPG()
		{
			using (SKData data = bitmap.Encode(SKEncodedImageFormat.Jpeg, 75))
				return data.ToArray();
		}
	}
}
