// Stand-in for UnityEngine's textures, Material, Renderer, LineRenderer and ParticleSystem: blank placeholders
// and state only, since nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Texture : Object
    {
    }

    public class Texture2D : Texture
    {
    }

    public class Material : Object
    {
        public Texture mainTexture;
        public Vector2 mainTextureOffset;
        public Vector2 mainTextureScale = Vector2.one;

        /// <summary>
        /// Ignores propertyName and always moves mainTextureOffset; Unity changes only the named
        /// property.
        /// </summary>
        public void SetTextureOffset(string propertyName, Vector2 offset)
        {
            mainTextureOffset = offset;
        }
    }

    public class Renderer : Component
    {
        public Material material;
    }

    public class LineRenderer : Renderer
    {
        public List<Vector3> positions = new List<Vector3> { Vector3.zero, Vector3.zero };

        public void SetVertexCount(int count)
        {
            while (positions.Count < count) positions.Add(Vector3.zero);
            if (positions.Count > count) positions.RemoveRange(count, positions.Count - count);
        }

        public void SetPosition(int index, Vector3 position)
        {
            positions[index] = position;
        }
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying = true;

        public void Stop()
        {
            isPlaying = false;
        }

        /// <summary>
        /// Empty here, while Unity removes the particles that are already alive.
        /// </summary>
        public void Clear()
        {
        }
    }
}
