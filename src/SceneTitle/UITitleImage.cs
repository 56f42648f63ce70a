/*
 * Full-screen title background: Awake parents the object to the shared canvas, and InitImage adds
 * a child image scaled to the screen size with its sprite loaded from the stored resource path.
 */
using Game;
using EllaVik;
using UnityEngine;
using UnityEngine.EventSystems;

namespace SceneTitle {
  public class UITitleImage : MonoBehaviour {
    private string _pathImage = "Image/Title/title";

    private void Awake() {
      Canvas canvas = UtilUI.InitCanvas("Canvas");
      transform.SetParent(canvas.transform, false);

      InitImage();
    }

    public void InitImage() {
      UIImage bg = new GameObject("BG").AddComponent<UIImage>();
      bg.transform.SetParent(transform, false);
      bg.SetScale(UtilUI.ScreenW, UtilUI.ScreenH);

      Sprite spr = UIImage.LoadSprite(_pathImage);
      bg.SetSprite(spr);

    }
  }
}
