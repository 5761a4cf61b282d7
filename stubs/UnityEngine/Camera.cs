// Stand-in for UnityEngine.Camera: keeps its settings and does the real projection maths from its transform and the screen size; draws nothing.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public float fieldOfView = 60f;
		public float nearClipPlane = 0.3f;
		public bool orthographic;
		public float orthographicSize = 5f;

		public float fov
		{
			get { return fieldOfView; }
			set { fieldOfView = value; }
		}

		/// <summary>
		/// Always the whole screen's width over its height, and read-only. Unity's aspect follows
		/// the camera's own viewport rect and can be set by script.
		/// </summary>
		public float aspect
		{
			get { return (float)Screen.width / Screen.height; }
		}

		/// <summary>
		/// Gives the whole screen, as if the viewport rect always covered it. Unity gives the size
		/// of the camera's own pixel rect, so the screen conversions below here assume a
		/// full-screen camera.
		/// </summary>
		public float pixelWidth
		{
			get { return Screen.width; }
		}

		public float pixelHeight
		{
			get { return Screen.height; }
		}

		public static Camera main
		{
			get
			{
				foreach (Camera cam in allCameras)
				{
					if (cam.gameObject.tag == "MainCamera")
						return cam;
				}
				return null;
			}
		}

		public static Camera mainCamera
		{
			get { return main; }
		}

		public static Camera[] allCameras
		{
			get
			{
				List<Camera> result = new List<Camera>();
				foreach (Object o in Object.FindObjectsOfType(typeof(Camera)))
				{
					Camera cam = o as Camera;
					if (cam != null && cam.enabled && cam.gameObject.activeInHierarchy)
						result.Add(cam);
				}
				return result.ToArray();
			}
		}

		// camera space: x right, y up, z along the view direction, in world units
		Vector3 ToCameraSpace(Vector3 world)
		{
			return Quaternion.Inverse(transform.rotation) * (world - transform.position);
		}

		Vector3 FromCameraSpace(Vector3 local)
		{
			return transform.position + transform.rotation * local;
		}

		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 local = ToCameraSpace(position);
			float halfHeight;
			if (orthographic)
				halfHeight = orthographicSize;
			else
				halfHeight = local.z * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
			float halfWidth = halfHeight * aspect;
			return new Vector3(local.x / halfWidth * 0.5f + 0.5f, local.y / halfHeight * 0.5f + 0.5f, local.z);
		}

		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			float halfHeight;
			if (orthographic)
				halfHeight = orthographicSize;
			else
				halfHeight = position.z * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
			float halfWidth = halfHeight * aspect;
			Vector3 local = new Vector3((position.x * 2f - 1f) * halfWidth, (position.y * 2f - 1f) * halfHeight, position.z);
			return FromCameraSpace(local);
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 v = WorldToViewportPoint(position);
			return new Vector3(v.x * pixelWidth, v.y * pixelHeight, v.z);
		}

		public Vector3 ScreenToViewportPoint(Vector3 position)
		{
			return new Vector3(position.x / pixelWidth, position.y / pixelHeight, position.z);
		}

		public Ray ViewportPointToRay(Vector3 position)
		{
			Vector3 origin = ViewportToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
			if (orthographic)
				return new Ray(origin, transform.rotation * Vector3.forward);
			return new Ray(origin, origin - transform.position);
		}

		public Ray ScreenPointToRay(Vector3 position)
		{
			return ViewportPointToRay(ScreenToViewportPoint(position));
		}
	}
}
