// Stand-in for Nova's PostProcessing component: an indexable list of layer materials set and
// cleared with tokens. Nothing is rendered.
using System.Collections.Generic;
using UnityEngine;

namespace Nova
{
    public class PostProcessing : MonoBehaviour
    {
        public readonly List<Material> layers = new List<Material>();
        readonly Dictionary<int, int> tokens = new Dictionary<int, int>();
        int nextToken;

        public int SetLayer(int layer, Material material)
        {
            while (layers.Count <= layer) layers.Add(null);
            layers[layer] = material;
            return tokens[layer] = ++nextToken;
        }

        public void ClearLayer(int layer, int token)
        {
            if (tokens.TryGetValue(layer, out int current) && current == token)
            {
                layers[layer] = null;
                tokens.Remove(layer);
            }
        }
    }
}
