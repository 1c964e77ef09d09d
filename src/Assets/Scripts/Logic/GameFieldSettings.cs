/*
 * Provides grid dimensions, 20 by 16 cells of 10 by 10 by default. It searches the scene on every
 * access and creates a holder object if none exists.
 */
using UnityEngine;

namespace Assets.Scripts.Logic
{
    public class GameFieldSettings : MonoBehaviour
    {
        public int NumWidth = 20;
        public int NumHeight = 16;
        public int CellWidth = 10;
        public int CellHeight = 10;
        
        public static GameFieldSettings Instance
	    {
		    get
		    {
			    // Not cached, so each access, including every gizmo draw, repeats the scene
			    // search.
			    var gameFieldSettings = FindObjectOfType<GameFieldSettings>();
			    if (gameFieldSettings == null)
			    {
				    var go = new GameObject("GameFieldSettings");
				    gameFieldSettings = go.AddComponent<GameFieldSettings>();
			    }
			    return gameFieldSettings;
		    }
	    }
    }
}
