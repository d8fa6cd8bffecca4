// Stand-in for Unity's rendering components: Renderer, MeshRenderer, SpriteRenderer, TextMesh and
// Camera. Nothing is drawn; they hold their values, Renderer.bounds is the transform's unit box and
// Camera.WorldToScreenPoint is a plain perspective projection.
using System;

namespace UnityEngine
{
    public class Renderer : Component
    {
        // The materials as assigned (shared with other renderers and copied by Instantiate), and
        // whether they have been replaced by this renderer's own instances.
        Material[] m_Materials = new Material[1];
        [NonSerialized] bool owned;

        public bool enabled { get; set; } = true;

        // A unit mesh: the box of the transform's lossyScale around its position, turned with it.
        public Bounds bounds
        {
            get { return Collider.WorldBox(transform, Vector3.zero, Vector3.one); }
        }

        public Material sharedMaterial
        {
            get { return m_Materials.Length > 0 ? m_Materials[0] : null; }
            set
            {
                m_Materials = new Material[] { value };
                owned = false;
            }
        }

        // The first use gives the renderer its own copies, so changing them leaves other renderers
        // alone; an assigned material is used as it is.
        public Material material
        {
            get { return m_Materials.Length > 0 ? materials[0] : null; }
            set
            {
                m_Materials = new Material[] { value };
                owned = true;
            }
        }

        public Material[] materials
        {
            get
            {
                if (!owned)
                {
                    for (int i = 0; i < m_Materials.Length; i++)
                    {
                        Material m = new Material();
                        m.name = (m_Materials[i] == null ? "Default-Material" : m_Materials[i].name) + " (Instance)";
                        if (m_Materials[i] != null)
                        {
                            m.color = m_Materials[i].color;
                        }
                        m_Materials[i] = m;
                    }
                    owned = true;
                }
                return (Material[])m_Materials.Clone();
            }
            set
            {
                m_Materials = (Material[])value.Clone();
                owned = true;
            }
        }
    }

    public class MeshRenderer : Renderer { }

    public sealed class SpriteRenderer : Renderer
    {
        public Color color { get; set; } = Color.white;
    }

    [RequireComponent(typeof(MeshRenderer))]
    public sealed class TextMesh : Component
    {
        public string text { get; set; } = string.Empty;
        public Font font { get; set; }
        public int fontSize { get; set; }
        public TextAnchor anchor { get; set; }
        public Color color { get; set; } = Color.white;
    }

    public sealed class Camera : Behaviour
    {
        public float fieldOfView { get; set; } = 60;

        // The first enabled camera on an active object, in scene order.
        public static Camera main
        {
            get
            {
                foreach (GameObject go in Engine.SceneObjects())
                {
                    if (!go.activeInHierarchy)
                    {
                        continue;
                    }
                    foreach (Camera c in go.GetComponents<Camera>())
                    {
                        if (c.enabled)
                        {
                            return c;
                        }
                    }
                }
                return null;
            }
        }

        // The camera looks along its forward (+z); fieldOfView is vertical. The result is in
        // pixels from the bottom left of the screen, z the depth along forward in world units.
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float f = 1 / (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2);
            float aspect = (float)Screen.width / Screen.height;
            float x = local.x * f / (aspect * local.z);
            float y = local.y * f / local.z;
            return new Vector3((x + 1) / 2 * Screen.width, (y + 1) / 2 * Screen.height, local.z);
        }
    }
}
