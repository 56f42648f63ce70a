/*
 * Plays the short cut-in animation shown when a unit acts. Start builds a separate high
 * sorting-order canvas holding a black modal layer, a player-specific band background, a field of
 * drifting ellipses, many copies of the action's effect sprite and the acting unit's portrait, all
 * starting invisible. Each Update fades everything in and out along a sine curve over _timeMax
 * seconds and scrolls the ellipses and effect sprites with wrap-around. A caller awaits WaitEnd,
 * which returns once the time has run out and destroys this object and its canvas. The band sprite
 * and the ellipse direction depend on whether StageState.Player is the user or the computer.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SceneWar
{
    /// <summary>
    /// ユニットの行動ごとに差し込まれるアニメーションを作成して良い感じに見せる
    /// </summary>
    [RequireComponent(typeof(CanvasGroup))]
    public class UIExecAction : MonoBehaviour
    {
        private Canvas _canvas;
        private EllaVik.UIImage _uiImageUnit;
        /// <summary>
        /// This is higher than the order 1 that StageMapBuild gives the stage canvas, so the cut-in
        /// draws above the map UI.
        /// </summary>
        private int _sortingOrder = 99;
        /// <summary>
        /// Stays negative until the first Update records Time.time here; every fade and twinkle is
        /// measured from that moment.
        /// </summary>
        private float _timeStart = -1;
        private float _timeMax = 0.8f; // Actionボタンが押された場合は、こちらが時間となる。
        private int _fixBgW = EllaVik.UtilUI.ScreenW;
        /// <summary>
        /// The band height is six sevenths of the screen, rounded up; for example, a 700-pixel-high
        /// screen gives 600. It also sizes the square portrait and bounds where ellipses are
        /// placed.
        /// </summary>
        private int _fixBgH = (int)System.Math.Ceiling((EllaVik.UtilUI.ScreenH * 6d) / 7d);
        private Color _fixBgColorUser = new Color(0.14f, 0.55f, 0.95f, 1f);
        private Color _fixBgColorCom = new Color(0.95f, 0.14f, 0.14f, 1f);
        int _animBgLen = 48; // 図形の数
        /// <summary>
        /// CreateAnimBG fills this list once; afterwards its items are only moved.
        /// </summary>
        private System.Collections.Generic.List<EllaVik.UIImage> _animBgList = new System.Collections.Generic.List<EllaVik.UIImage>();
        int _frontLenBase = 32; // 武器枚数の基礎数量
        /// <summary>
        /// CreateAnimObj recomputes this from the base count and the effect's ItemNum, and
        /// AnimFrontEffect uses it as its loop bound.
        /// </summary>
        private int _frontLen = 32; // 武器枚数(攻撃方向ごとに増減する)
        private System.Collections.Generic.List<EllaVik.UIImage> _frontUIImageList = new System.Collections.Generic.List<EllaVik.UIImage>();
        private Game.AppDataActionEffectItem _actionEffect; // そのアクションのエフェクト定義
        // Start is called before the first frame update
        void Start()
        {
            Canvas canvas = EllaVik.UtilUI.InitCanvas("ActionCanvas");
            // Passing false keeps the object's local layout rather than its world position when it
            // is parented.
            this.transform.SetParent(canvas.transform, false);
            canvas.sortingOrder = _sortingOrder; // sortingOrderを調整すれば前面に出せる：手前にTilemapCanvasのソートオーダーを設定すれば背景に設置できる。
            _canvas = canvas;
            RectMask2D objRectMask = this.gameObject.AddComponent<RectMask2D>();
            objRectMask.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, EllaVik.UtilUI.ScreenW);
            objRectMask.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, EllaVik.UtilUI.ScreenH);
            // Starts fully transparent so that nothing shows before the first Update sets the
            // fade.
            this.GetComponent<CanvasGroup>().alpha = 0;
            // Children are created in draw order: the black layer first, then the band, the
            // ellipses and the effect sprites, each later one drawn over the earlier ones.
            EllaVik.UtilUI.AddModalBgBlack(this.transform);
            AddFixBG();
            CreateAnimBG();
            CreateAnimObj();
            // The portrait is parented to the canvas, not to this object, so the CanvasGroup fade
            // does not reach it; AnimTransparent fades the portrait's own image alpha instead.
            AddUnitImage(canvas);
        }
        /// <summary>
        /// 画面中央に表示しておくBG
        /// </summary>
        public void AddFixBG()
        {
            UnityEngine.UI.Image uiImageBg = new GameObject("FixBG").AddComponent<UnityEngine.UI.Image>();
            // The neutral sprite is kept only if Player matches neither constant.
            Sprite sprite = EllaVik.UIImage.LoadSprite("Image/Battle/battle_bg");
            int player = Game.Holder.UserData.StageState.Player;
            if(player == Game.UserDataStageState.PlayerUser)
            {
                sprite = EllaVik.UIImage.LoadSprite("Image/Battle/battle_bg_user");
            }
            if (player == Game.UserDataStageState.PlayerCom)
            {
                sprite = EllaVik.UIImage.LoadSprite("Image/Battle/battle_bg_com");
            }
            uiImageBg.sprite = sprite;
            uiImageBg.rectTransform.localPosition = new Vector3(0,0,0);
            uiImageBg.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, _fixBgW);
            uiImageBg.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, _fixBgH);
            RectMask2D objRectMask = new GameObject().AddComponent<RectMask2D>();
            objRectMask.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, _fixBgW);
            objRectMask.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, _fixBgH);
            // The mask softens only vertically, by a quarter of the band height, so the band fades
            // out toward its top and bottom edges.
            objRectMask.softness = new Vector2Int(0, _fixBgH / 4);
            uiImageBg.transform.SetParent(objRectMask.transform, false);
            objRectMask.transform.SetParent(this.transform, false);
        }
        /// <summary>
        /// ユニットの画像を表示する
        /// </summary>
        /// <param name="canvas"></param>
        public void AddUnitImage(Canvas canvas)
        {
            string unitId = Game.Holder.GetSelUnitId();
            Sprite spriteUnitImage = EllaVik.UIImage.LoadSprite($"Image/UnitBattle/{unitId}");
            EllaVik.UIImage uiImageUnitImage = new GameObject("ImageUnit").AddComponent<EllaVik.UIImage>();
            uiImageUnitImage.Init(spriteUnitImage);
            uiImageUnitImage.SetScale(_fixBgH, _fixBgH);
            this._uiImageUnit = uiImageUnitImage;
            UnityEngine.Color color = uiImageUnitImage.GetComponent<UnityEngine.UI.Image>().color;
            // Alpha 0 keeps the portrait hidden until AnimTransparent raises it.
            uiImageUnitImage.GetComponent<UnityEngine.UI.Image>().color = new Color(color.r, color.g, color.b, 0);
            RectMask2D objRectMask = new GameObject().AddComponent<RectMask2D>();
            objRectMask.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, _fixBgH);
            objRectMask.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, _fixBgH);
            // Horizontal softness of two fifths of the side length fades the portrait's left and
            // right edges.
            objRectMask.softness = new Vector2Int(_fixBgH * 2 / 5, 0);
            uiImageUnitImage.transform.SetParent(objRectMask.transform, false);
            objRectMask.transform.SetParent(canvas.transform, false);
        }
        // このアニメーションが終わるまで待つ
        public async Cysharp.Threading.Tasks.UniTask WaitEnd()
        {
            // Polls each frame until Update sets the end flag; destroying the canvas also removes
            // the portrait that is parented to it.
            await Cysharp.Threading.Tasks.UniTask.WaitUntil(() => { return this._isEnd; });
            GameObject.Destroy(gameObject);
            GameObject.Destroy(_canvas.gameObject);
        }

        private bool _isEnd = false;
        // Update is called once per frame
        void Update()
        {
            // The clock starts on the first frame that runs Update, so the setup work in Start
            // does not shorten the animation.
            if (this._timeStart < 0)
            {
                this._timeStart = Time.time;
            }
            float timeDelta = Time.deltaTime;
            // Once time is up, _isEnd stays true, but the animation keeps running until WaitEnd
            // destroys the object.
            if (Time.time - this._timeStart >= this._timeMax)
            {
                this._isEnd = true;
            }

            AnimTransparent();
            AnimBgEffect(timeDelta);
            AnimFrontEffect(timeDelta);

        }

        /// <summary>
        /// 時間を図って画面を表示したり消したりする
        /// </summary>
        public void AnimTransparent()
        {
            float timePassed = Time.time - _timeStart;
            float timePer = TalroTix.Util.MinMax(0, timePassed / _timeMax, 1);
            // sin(pi * p) rises from 0 to 1 at the halfway point and falls back to 0; with
            // _timeMax at 0.8 it peaks 0.4 seconds in.
            float t = (float)System.Math.Sin(System.Math.PI * timePer);
            // Scaling by 1.2 before clamping keeps the panel fully opaque while t is at least
            // about 0.83. The portrait uses 1.8, so it is opaque from about 0.56, appearing sooner
            // and staying longer.
            float cgAlpha = TalroTix.Util.MinMax(0, t * 1.2f, 1);
            this.GetComponent<CanvasGroup>().alpha = cgAlpha;
            Color colorUnit = _uiImageUnit.GetComponent<UnityEngine.UI.Image>().color;
            float unitImageAlpha = TalroTix.Util.MinMax(0, t * 1.8f, 1);
            _uiImageUnit.GetComponent<UnityEngine.UI.Image>().color = new Color(colorUnit.r, colorUnit.g, colorUnit.b, unitImageAlpha);
        }

        /// <summary>
        /// 背景ギミックを作成する
        /// </summary>
        public void CreateAnimBG()
        {
            // The ellipse sprite is three quarters of the screen width and one sixtieth of that
            // tall; for example, a 1280-wide screen gives 960 by 16.
            int actionW = EllaVik.UtilUI.ScreenW * 3 / 4;
            int actionH = actionW / 60;
            Sprite sprite = EllaVik.UIImage.CreateSprite(actionW, actionH);
            Color clearColor = new Color(1, 1, 1, 0);
            Color drawColor = new Color(1, 1, 1, 0.7f);
            // The new texture is first cleared to transparent, then a 70 percent white ellipse is
            // drawn filling it.
            EllaVik.UtilPixel.DrawRect(
                sprite.texture,
                clearColor,
                0, 0, actionW, actionH);
            EllaVik.UtilPixel.DrawCircle(
                sprite.texture,
                drawColor,
                actionW / 2, actionH / 2, actionW / 2, actionH / 2);
            for (int i = 0; i < this._animBgLen; i++)
            {
                EllaVik.UIImage uiImageFigure = new GameObject("Figure").AddComponent<EllaVik.UIImage>();
                uiImageFigure.Init(sprite);
                uiImageFigure.transform.SetParent(this.transform, false);
                // Limits the vertical spread so that each ellipse stays within the band height.
                int adjY = (_fixBgH - actionH) / 2;
                // The range starts a full ellipse width to the left of the screen so that some
                // ellipses begin partly off-screen; the integer form of Random.Range excludes its
                // upper bound.
                int posX = Random.Range(-(EllaVik.UtilUI.ScreenW + actionW) / 2, (EllaVik.UtilUI.ScreenW + 2) / 2);
                int posY = Random.Range(-adjY, adjY);
                uiImageFigure.SetPos(posX, posY);
                this._animBgList.Add(uiImageFigure);
            }
        }

        /// <summary>
        /// フィールド上の向きを取得する：-1～1
        /// </summary>
        public int GetDirection()
        {
            // Any Player value other than the two constants keeps the default of moving right.
            int dir = 1;
            int player = Game.Holder.UserData.StageState.Player;
            if (player == Game.UserDataStageState.PlayerUser) dir = 1;
            if (player == Game.UserDataStageState.PlayerCom) dir = -1;
            return dir;
        }

        /// <summary>
        /// 図、背景エフェクトを動かす。
        /// </summary>
        /// <param name="timeDelta"></param>
        public void AnimBgEffect(float timeDelta)
        {
            // 方向を取得する
            int dir = GetDirection();

            for (int i = 0; i < this._animBgLen; i++)
            {
                EllaVik.UIImage uiImage = this._animBgList[i];
                Vector3 scale = uiImage.GetScale();
                Vector3 pos = uiImage.GetPos();
                // Integer division gives 1 for the first half of the list and 2 for the rest. With
                // 48 ellipses, index 23 gives 94 / 48 = 1 and index 24 gives 96 / 48 = 2, so half
                // of them move twice as fast.
                int adj = (this._animBgLen + i * 2) / this._animBgLen; //1～2
                pos.x += timeDelta * 4000 * adj * dir;
                float topLP = EllaVik.UtilUI.ScreenW / 2 + scale.x / 2;
                float botLP = -EllaVik.UtilUI.ScreenW / 2 - scale.x / 2;
                float addLP = EllaVik.UtilUI.ScreenW + scale.x;
                // An ellipse that passes one edge reappears at the other, shifted by the screen
                // width plus its scale.x, so the field loops without gaps.
                if (pos.x >= topLP)
                {
                    pos.x -= addLP;
                }
                else if (pos.x <= botLP)
                {
                    pos.x += addLP;
                }
                uiImage.SetPos(pos.x, pos.y);
            }
        }

        /// <summary>
        /// 前面に表示する画像を作成する
        /// </summary>
        public void CreateAnimObj()
        {
            string actionId = Game.Holder.GetSelActionId();
            this._actionEffect = Game.Holder.GetResolveActionEffect(actionId);
            Sprite spriteWeapon = EllaVik.UIImage.LoadSprite($"Image/Action/{this._actionEffect.Fnm}");
            // The product is truncated toward zero; for example, an ItemNum of 1.5 gives 48
            // sprites.
            this._frontLen = (int)(this._frontLenBase * this._actionEffect.ItemNum);
            float connectWide = 1f;
            // Wide spreads the sprites over 1.5 times the default spread and narrow over half of
            // it; any other width keeps a factor of 1.
            if (this._actionEffect.Width == Game.AppDataActionEffectItem.WidthWide)
            {
                connectWide = 1.5f;
            }
            if (this._actionEffect.Width == Game.AppDataActionEffectItem.WidthNarrow)
            {
                connectWide = 0.5f;
            }
            for (int i = 0; i < this._frontLen; i++)
            {
                EllaVik.UIImage uiImageWeapon = new GameObject("ImageWeapon").AddComponent<EllaVik.UIImage>();
                uiImageWeapon.Init(spriteWeapon);
                uiImageWeapon.transform.SetParent(this.transform, false);
                float posX = Random.Range(-EllaVik.UtilUI.ScreenW * 1f, EllaVik.UtilUI.ScreenW * 1f);
                float posY = Random.Range(-this._fixBgH * 0.3f * connectWide, this._fixBgH * 0.3f * connectWide);
                // For vertical directions the spreads swap: the sprites are narrow across and
                // spread over the full screen height along the motion.
                if (this._actionEffect.Direction == Game.AppDataActionEffectItem.DirectionUp ||
                    this._actionEffect.Direction == Game.AppDataActionEffectItem.DirectionDown)
                {
                    posX = Random.Range(-EllaVik.UtilUI.ScreenW * 0.4f * connectWide, EllaVik.UtilUI.ScreenW * 0.4f * connectWide);
                    posY = Random.Range(-EllaVik.UtilUI.ScreenH * 1f, EllaVik.UtilUI.ScreenH * 1f);
                }
                uiImageWeapon.SetPos(posX, posY, 0);
                this._frontUIImageList.Add(uiImageWeapon);
            }
        }

        /// <summary>
        /// 前面に表示している画像を動かす。
        /// </summary>
        /// <param name="timeDelta"></param>
        public void AnimFrontEffect(float timeDelta)
        {
            // RToL = Right To Left
            bool isLTR = (this._actionEffect.Direction == Game.AppDataActionEffectItem.DirectionLToR);
            bool isRTL = (this._actionEffect.Direction == Game.AppDataActionEffectItem.DirectionRToL);
            bool isD2U = (this._actionEffect.Direction == Game.AppDataActionEffectItem.DirectionUp);
            bool isU2D = (this._actionEffect.Direction == Game.AppDataActionEffectItem.DirectionDown);

            for (int i = 0; i < this._frontLen; i++)
            {
                Vector3 vector = _frontUIImageList[i].GetPos();
                float posX = vector.x;
                float posY = vector.y;
                // Speed grows with the index, from 1.3 screen widths per second for the first
                // sprite to just under 2.6 for the last, so the sprites separate instead of moving
                // as one block.
                float adjPos = timeDelta * 1.3f * EllaVik.UtilUI.ScreenW * (1 + 1f * i / this._frontLen);
                if (isLTR)
                {
                    posX += adjPos * 1;
                }
                if (isRTL)
                {
                    posX += adjPos * -1;
                }
                if (isD2U)
                {
                    posY += adjPos * 1;
                }
                if (isU2D)
                {
                    posY += adjPos * -1;
                }

                // Positions wrap within minus one to plus one screen size, the same span that
                // CreateAnimObj scattered them over.
                if (posX < EllaVik.UtilUI.ScreenW * -1)
                {
                    posX += EllaVik.UtilUI.ScreenW * 2;
                }
                if (posX > EllaVik.UtilUI.ScreenW * 1)
                {
                    posX -= EllaVik.UtilUI.ScreenW * 2;
                }
                if (posY < EllaVik.UtilUI.ScreenH * -1)
                {
                    posY += EllaVik.UtilUI.ScreenH * 2;
                }
                if (posY > EllaVik.UtilUI.ScreenH * 1)
                {
                    posY -= EllaVik.UtilUI.ScreenH * 2;
                }

                _frontUIImageList[i].SetPos(posX, posY);
                // 回転する
                if (this._actionEffect.Move == Game.AppDataActionEffectItem.MoveRotate)
                {
                    Quaternion qua = _frontUIImageList[i].transform.rotation;
                    Vector3 angle = qua.eulerAngles;
                    // subにreverseが設定されていれば、逆方向に回す。
                    int reverse = 1;
                    if (this._actionEffect.MoveSub == Game.AppDataActionEffectItem.MoveSubReverse) reverse = -1;
                    // Rotation speed runs from 1080 degrees per second for the first sprite to
                    // just under 2160 for the last; the angle is subtracted, so the sprites turn
                    // clockwise unless MoveSub is reverse.
                    float verticalVectorAngle = timeDelta * (360 * 3f + 360 * 3f * i / this._frontLen);
                    angle.z += verticalVectorAngle * -1 * reverse;
                    _frontUIImageList[i].transform.rotation = Quaternion.Euler(angle);
                }

                //点滅する
                if (this._actionEffect.Move == Game.AppDataActionEffectItem.MoveTwinkle)
                {
                    // ラジアンを調整したいので0～Pi2になるように調整する
                    float _time = ((Time.time - _timeStart) / 0.15f) + ((10f * i) / this._frontLen);
                    // Each whole unit of _time is one full blink, so a blink lasts 0.15 seconds;
                    // the 10 * i / _frontLen term offsets each sprite's phase so they do not blink
                    // together.
                    float deg = (float)System.Math.Sin(2f * System.Math.PI * _time);
                    // Maps the sine value from the range -1 to 1 onto an alpha from 0 to 1.
                    float alpha = TalroTix.Util.MinMax(0, (deg + 1) * 0.5f, 1);
                    Color col = _frontUIImageList[i].GetComponent<UnityEngine.UI.Image>().color;
                    _frontUIImageList[i].GetComponent<UnityEngine.UI.Image>().color = new Color(col.r, col.g, col.b, alpha);
                }
            }
        }
    }
}
