/*
 * Switches decoration objects on trigger ids and can switch them back. Check flips the active
 * state of a matching Target once, and Reset flips each activated one back unless Permananet is
 * set.
 */
using System;
using UnityEngine;

namespace Assets.Scripts.Logic
{
    public class SwitchableDecoSet: MonoBehaviour
    {
        [Serializable]
        public class Deco
        {
            [SerializeField]
            public int TriggerId;
            [HideInInspector]
            [SerializeField]
            public bool Activated;
            [SerializeField]
            public GameObject Target;
        }

        public Deco[] Decos;
        public bool Permananet;

		public void Check (int triggerId)
        {
            if (Decos == null || Decos.Length == 0) return;

            foreach (var deco in Decos)
			{
				// Only the first deco with this id is looked at. If it has already fired, later
				// matches are still skipped.
				if (deco.TriggerId == triggerId)
				{
					if (!deco.Activated)
					{
						// Flipping is relative to the current state, so a deco that starts
						// inactive is switched on.
						deco.Target.SetActive (!deco.Target.activeInHierarchy);
						deco.Activated = true;
					}
					return;
				}
			}
        }

        public void Reset()
        {
            // A permanent set keeps its switched decos as they are.
            if (Permananet || Decos == null || Decos.Length == 0) return;

            foreach (var deco in Decos)
			{
                if (deco.Activated)
				{
					deco.Target.SetActive (!deco.Target.activeInHierarchy);
                    deco.Activated = false;
				}
			}
        }
    }
}
