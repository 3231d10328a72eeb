// Stand-in for UnityEngine.Camera and Screen: a camera maps world points to screen pixels and back
// (perspective by fieldOfView, or orthographic), on a 1920x1080 screen unless a resolution was set
// (kept between starts like the engine's preferences). Nothing is rendered; command buffers added to
// a camera are only kept.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Rendering;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float fieldOfView = 60;
        public bool orthographic;
        public float orthographicSize = 5;
        public float nearClipPlane = 0.3f;
        public float farClipPlane = 1000;
        public int cullingMask = -1;

        [NonSerialized] readonly List<KeyValuePair<CameraEvent, CommandBuffer>> m_CommandBuffers = new List<KeyValuePair<CameraEvent, CommandBuffer>>();

        public static Camera main
        {
            get
            {
                return Engine.FindObjects(typeof(Camera), false).Cast<Camera>()
                    .FirstOrDefault(c => c.enabled && c.CompareTag("MainCamera"));
            }
        }

        public float aspect
        {
            get { return (float)Screen.width / Screen.height; }
        }

        public int pixelWidth
        {
            get { return Screen.width; }
        }

        public int pixelHeight
        {
            get { return Screen.height; }
        }

        float HalfHeightAt(float depth)
        {
            return orthographic ? orthographicSize : depth * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float h = HalfHeightAt(local.z);
            if (Mathf.Abs(h) < 1e-6f)
                h = 1e-6f;
            return new Vector3(local.x / (h * aspect) * 0.5f + 0.5f, local.y / h * 0.5f + 0.5f, local.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            return ViewportToScreenPoint(WorldToViewportPoint(position));
        }

        public Vector3 ViewportToScreenPoint(Vector3 position)
        {
            return new Vector3(position.x * Screen.width, position.y * Screen.height, position.z);
        }

        public Vector3 ScreenToViewportPoint(Vector3 position)
        {
            return new Vector3(position.x / Screen.width, position.y / Screen.height, position.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            float h = HalfHeightAt(position.z);
            var local = new Vector3((position.x - 0.5f) * 2 * h * aspect, (position.y - 0.5f) * 2 * h, position.z);
            return transform.position + transform.rotation * local;
        }

        public Ray ViewportPointToRay(Vector3 position)
        {
            if (orthographic)
                return new Ray(ViewportToWorldPoint(new Vector3(position.x, position.y, 0)), transform.forward);
            return new Ray(transform.position, ViewportToWorldPoint(new Vector3(position.x, position.y, 1)) - transform.position);
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            return ViewportPointToRay(ScreenToViewportPoint(position));
        }

        public void AddCommandBuffer(CameraEvent evt, CommandBuffer buffer)
        {
            // The buffer is only stored and never executed; Unity runs it at the given camera
            // event while rendering.
            m_CommandBuffers.Add(new KeyValuePair<CameraEvent, CommandBuffer>(evt, buffer));
        }

        public void RemoveCommandBuffer(CameraEvent evt, CommandBuffer buffer)
        {
            m_CommandBuffers.Remove(new KeyValuePair<CameraEvent, CommandBuffer>(evt, buffer));
        }
    }

    public struct Resolution
    {
        public int width;
        public int height;
    }

    public static class Screen
    {
        public static int width { get; private set; } = EnginePrefs.Get("Screenmanager Resolution Width", 1920);
        public static int height { get; private set; } = EnginePrefs.Get("Screenmanager Resolution Height", 1080);
        public static bool fullScreen = EnginePrefs.Get("Screenmanager Is Fullscreen mode", 1) == 1;

        public static Resolution[] resolutions
        {
            get
            {
                // This is a fixed list of three sizes, while Unity reports the display's supported
                // modes.
                return new[]
                {
                    new Resolution { width = 1280, height = 720 },
                    new Resolution { width = 1600, height = 900 },
                    new Resolution { width = 1920, height = 1080 }
                };
            }
        }

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            // The size changes at once here; Unity applies a resolution switch only when the
            // current frame ends, so there Screen.width still reads the old value until then.
            Screen.width = width;
            Screen.height = height;
            fullScreen = fullscreen;
            EnginePrefs.Set("Screenmanager Resolution Width", width);
            EnginePrefs.Set("Screenmanager Resolution Height", height);
            EnginePrefs.Set("Screenmanager Is Fullscreen mode", fullscreen ? 1 : 0);
        }
    }
}
