/*
 * A text-panel button built on UITextPanel. It replaces the default background image path and text
 * color, sets the panel text from Label, positions the panel by direction and pixel margins, and
 * adds click handling with a press effect. Panel and Text are inherited members.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TalroTix;

namespace EllaVik
{
    /// <summary>
    /// マウントする側で設定する共有設定
    /// UIの設定。１つ１つ同じ設定にするわずらわしさから
    /// </summary>
    public class UITextButton : UITextPanel
    {
        /// <summary>
        /// Passed to UtilPos.Direction together with the margins in AutoPos.
        /// </summary>
        public int DirecX;
        public int DirecY;
        public virtual int MarginX { get; set; }
        public virtual int MarginY { get; set; }

        public override string PathImage {get; set;} = "Image/UIParts/button";
        public override Color TextColor {get; set;} = new Color(0f, 0.1f, 0.2f, 1);

        /// <summary>
        /// AutoText copies this into the text, so set it before AutoText runs.
        /// </summary>
        public string Label = "";

        /// <summary>
        /// テキスト全体で変えていく
        /// </summary>
        public override void AutoText()
        {
            Text.text = Label;
        }

        /// <summary>
        /// display方式ではなく、pixel方式
        /// </summary>
        public override void AutoPos()
        {
            Vector3 pos = Panel.rectTransform.localPosition;
            // Sends the panel's current local position, direction and margins to UtilPos.Direction
            // and replaces the position with its result.
            Panel.rectTransform.localPosition = UtilPos.Direction(DirecX, DirecY, pos.x, pos.y, MarginX, MarginY);
        }

        public void AddClick(Action act)
        {
            // The clickable is added to the panel's object, so clicks register on the panel. Each
            // call adds another UIClickable.
            UIClickable clickable = Panel.gameObject.AddComponent<UIClickable>();
            clickable.OnClickCallback = delegate (UnityEngine.EventSystems.PointerEventData eventData)
            {
                act.Invoke();
            };
            clickable.OnDownCallback = delegate (UnityEngine.EventSystems.PointerEventData eventData)
            {
                // The press effect is applied on pointer down and undone on pointer up.
                UtilUI.EffectButtonClick(Panel.rectTransform, true);
            };
            clickable.OnUpCallback = delegate (UnityEngine.EventSystems.PointerEventData eventData)
            {
                UtilUI.EffectButtonClick(Panel.rectTransform, false);
            };
        }
   }
}
