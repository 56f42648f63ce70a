/*
 * Draws the world map. Start puts a background image on CanvasBG and lines between connected
 * enabled fields. It then puts an icon and a larger click area for each enabled field on
 * CanvasFront. Field positions are 0–1 rates over the map area, which is the screen minus the text
 * strip at the top. Clicking a field opens a dialog: starting a field records it in user data and
 * loads the story scene, and trial-locked fields show only a notice.
 */
using Game;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Cysharp.Threading.Tasks;
using EllaVik;
using EventSystems = UnityEngine.EventSystems;
using SceneStory;

namespace SceneWorld
{
    // ワールドマップ描画クラス.
    public class UIWorldMap : MonoBehaviour
    {
        private bool _isDebugAllField = DebugManagement.UIWorldMap.IsDebugAllField;
        private bool _isDebugClickWin = DebugManagement.UIWorldMap.IsDebugClickWin;
        private string _pathImageBg = "Image/World/world_map";
        private string _pathImageUser = "Image/World/field_user";
        private string _pathImageCom = "Image/World/field_com";
        private string _pathImageTrial = "Image/World/field_trial";
        private int _sortingOrderPath2 = 1;
        private int _sortingOrderFront = 2;
        private UIImage _uiImageBG;

        private Color _colorLineOut = new Color(0.6f, 0.4f, 0.33f, 1f);
        private Color _colorLineIn = new Color(1f, 1f, 0.33f, 1f);

        /// <summary>
        /// The map area is the screen minus a strip of 15% of its height. For example, ScreenW 1920
        /// and ScreenH 1080 give a 162-pixel strip, s_y -81 and s_h 918. The bottom-left base is
        /// then (-960, -81 - 459 = -540).
        /// </summary>
        private static int s_textAreaH = (int)(UtilUI.ScreenH * 0.15);
        private static int s_x = 0;
        private static int s_y = -s_textAreaH / 2;
        private static int s_w = UtilUI.ScreenW;
        private static int s_h = UtilUI.ScreenH - s_textAreaH;
        private static int s_fieldBaseX = s_x + (-s_w / 2);
        private static int s_fieldBaseY = s_y + (-s_h / 2);

        private int _sortingOrderBG = 0;
        private int _sortingOrderPath1 = 1;

        private void Start()
        {
            Canvas canvasBG = UtilUI.InitCanvas("CanvasBG");
            transform.SetParent(canvasBG.transform, false);
            transform.localPosition = new Vector3(s_x, s_y, 0);
            canvasBG.sortingOrder = _sortingOrderBG;

            InitBG(_pathImageBg);

            var fieldList = UtilWorldMap.GetEnableFieldList(Holder.AppDataWorld);
            var connectionList = UtilWorldMap.GetEnableConnectionList(fieldList);
            // The debug flag replaces the enabled lists with every visible field and every
            // connection.
            if (_isDebugAllField)
            {
                fieldList = Holder.AppDataWorld.GetVisibleFieldList();
                connectionList = new List<AppDataWorldConnection>(Holder.AppDataWorld.Connection);
            }

            foreach (var connection in connectionList)
            {
                // Each connection holds two field ids, whose positions become the two line ends.
                var field1 = Holder.AppDataWorld.FindFieldFromId(connection.Pos[0]);
                var field2 = Holder.AppDataWorld.FindFieldFromId(connection.Pos[1]);
                DrawPath(field1.Pos[0], field1.Pos[1], field2.Pos[0], field2.Pos[1]);
            }

            Canvas canvasFront = UtilUI.InitCanvas("CanvasFront");
            canvasFront.sortingOrder = _sortingOrderFront;

            foreach (var field in fieldList)
            {
                LoadField(field, canvasFront.transform);
            }
        }

        // 背景のUIImageを作成.
        public void InitBG(string pathImage)
        {
            GameObject objBG = new GameObject("WorldBG");
            _uiImageBG = objBG.AddComponent<UIImage>();
            _uiImageBG.transform.SetParent(transform, false);
            _uiImageBG.SetScale(s_w, s_h);
            var sprite = UIImage.LoadSprite(pathImage);
            _uiImageBG.SetSprite(sprite);
        }

        // 指定の座標に線を作成.
        public void DrawPath(float x1Rate, float y1Rate, float x2Rate, float y2Rate)
        {
            // Each end is base plus rate times map size, the same mapping LoadField uses for
            // icons.
            Vector3[] posArray = new Vector3[2]
            {
                new Vector3(s_fieldBaseX + (x1Rate * s_w), s_fieldBaseY + (y1Rate * s_h), 0),
                new Vector3(s_fieldBaseX + (x2Rate * s_w), s_fieldBaseY + (y2Rate * s_h), 0),
            };

            // The first pass draws a width-20 line in the outer colour and the second a width-10
            // line in the inner colour over the same points.
            int[] formOptArray = new int[] { 20, 10, };

            for (int loop = 0; loop < posArray.Length; loop++)
            {
                GameObject objLineRoot = new GameObject("Line");
                var uiLine = objLineRoot.AddComponent<UILine>();
                uiLine.Init("Canvas", posArray, formOptArray[loop], (loop == 0) ? _colorLineOut : _colorLineIn);
                uiLine.SetOptForm(formOptArray[loop], formOptArray[loop]);
                uiLine.transform.SetParent(transform, false);
                uiLine.GetComponent<LineRenderer>().sortingOrder = (loop == 0) ? _sortingOrderPath1 : _sortingOrderPath2;
            }
        }

        // フィールドを描画.
        public void LoadField(AppDataWorldField field, Transform parentTransform)
        {
            float x = s_fieldBaseX + (s_w * field.Pos[0]);
            float y = s_fieldBaseY + (s_h * field.Pos[1]);

            // Fields not yet owned get a click pointer on the map's parent canvas, and use the
            // enemy icon unless trial lock overrides it.
            bool isWin = UtilWorldMap.CheckMyField(field.Id);
            if (!isWin)
            {
                var obj = new GameObject("ClickPointer");
                var uiClickPointer = obj.AddComponent<UIWorldClickPointer>();
                var canvas = transform.GetComponentInParent<Canvas>();
                uiClickPointer.Init(canvas.name, x, y);
            }
            string pathField = (isWin) ? _pathImageUser : _pathImageCom;
            if (TrialManagement.IsTrial && !field.CanPlayTrial)
            {
                pathField = _pathImageTrial;
            }
            GameObject objField = new GameObject($"Field{field.Id}");
            UIImage uiImageField = objField.AddComponent<UIImage>();
            uiImageField.transform.SetParent(parentTransform, false);
            var spriteField = UIImage.LoadSprite(pathField);
            uiImageField.Init(spriteField);
            uiImageField.SetPos(x, y);

            GameObject objClick = new GameObject($"FieldClick{field.Id}");
            UIImage uiImageClick = objClick.AddComponent<UIImage>();
            uiImageClick.transform.SetParent(parentTransform, false);
            // The click area is 1.25 times the icon texture size, so clicks just outside the icon
            // still register.
            int w = (int)(spriteField.texture.width * 1.25f);
            int h = (int)(spriteField.texture.height * 1.25f);
            Sprite spriteClick = UIImage.CreateSprite(w, h);
            uiImageClick.Init(spriteClick);
            uiImageClick.SetPos(x, y);
            var clickable = uiImageClick.gameObject.AddComponent<UIClickable>();
            // In trial mode a field that cannot be played in the trial only shows the trial
            // notice.
            clickable.OnClickCallback = async (eventData) =>
            {
                if (TrialManagement.IsTrial)
                {
                    if (!field.CanPlayTrial)
                    {
                        await OpenTrialDialog(field);
                        return;
                    }
                }
                await OpenFieldDialog(field);
            };
        }

        // フィールド選択ダイアログを開く.
        public async UniTask OpenFieldDialog(AppDataWorldField field)
        {
            GameObject objDialog = new GameObject("UIDialog");
            UIDialog uiDialog = objDialog.AddComponent<UIDialog>();
            var itemList = new List<string>()
            {
                UtilLang.Find(AppLangKey.World_DialogField_DialogItemStart),
                UtilLang.Find(AppLangKey.DialogItemBack),
            };
            string message = UtilLang.Find(AppLangKey.World_DialogField_DialogTitle);
            message = UtilLang.Replace(message, "main", field.Name.Get());
            message = UtilLang.Replace(message, "sub", field.Explain.Get());
            // selIndex matches itemList order: 0 is start and 1 is back.
            var selIndex = await uiDialog.Show(message, itemList);
            switch (selIndex)
            {
                case 0:
                    {// はじめる.
                        if (_isDebugClickWin)
                        {
                            // The debug path marks the field won, then destroys this map and
                            // creates a new one, so the map rebuilds with the new ownership.
                            Holder.UserData.Global.SetFieldWin((field.Id), true);
                            Destroy(gameObject);

                            var objThis = new GameObject("UIWorldMap");
                            objThis.AddComponent<UIWorldMap>();
                        }
                        else
                        {
                            // The field id and scene state are stored before the fade so the story
                            // scene can read them after loading.
                            Holder.UserData.Global.SelFieldId = field.Id;
                            Holder.UserData.Global.SceneStateNow = UserDataGlobal.SceneStateStoryBefore;
                            await FadeManagement.FadeOut();
                            SceneManager.LoadScene(SceneStory.SceneStory.Path);
                        }
                        break;
                    }
                case 1:
                    {// もどる.
                        break;
                    }
            }
        }

        // Trial用フィールド選択ダイアログを開く.
        public async UniTask OpenTrialDialog(AppDataWorldField field)
        {
            GameObject objDialog = new GameObject("UIDialog");
            UIDialog uiDialog = objDialog.AddComponent<UIDialog>();
            var itemList = new List<string>
            {
                UtilLang.Find(AppLangKey.DialogItemClose),
            };
            string message = UtilLang.Find(AppLangKey.World_DialogTrial_DialogTitle);
            message = UtilLang.Replace(message, "main", field.Name.Get());
            message = UtilLang.Replace(message, "sub", field.Explain.Get());
            // Only a close item is offered, so the returned index is not used.
            var selIndex = await uiDialog.Show(message, itemList);
        }
    }
}
