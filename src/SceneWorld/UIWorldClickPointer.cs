/*
 * Click pointer for the world map that passes a fixed 144-pixel square size and a pale yellow
 * colour to the base class Init.
 */
using EllaVik;
using UnityEngine;

namespace SceneWorld
{
    // クリックポインタークラス.
    public class UIWorldClickPointer : UIClickPointer
    {
        private int _myW = s_myBase;
        private int _myH = s_myBase;
        private Color _myColPointer = new Color(1f, 1f, 0.3f, 1f);
        private static int s_myBase = 144;

        public void Init(string canvasName, float x, float y)
        {
            base.Init(canvasName, x, y, _myW, _myH, _myColPointer);
        }
    }
}
