/*
 * Describes a placed item: its kind and whether it holds a ruby.
 */
using UnityEngine;

namespace Assets.Scripts.Logic
{
    public class Item : MonoBehaviour
    {
        public bool HasARuby = false;
        public ItemType Type;

        public enum ItemType
        {
            None,
            Bush,
            Mug
        }
    }
}
