/*
 * Minimap panel in the top-right corner. InitBG paints each land tile as a small colored square
 * onto a generated texture, and a looped red UILine on the same object outlines the part of the
 * map that is in view. Update recomputes that outline every frame from the tilemap's local
 * position, so the frame follows scrolling.
 */
using UnityEngine;
using UnityEngine.UI;
namespace SceneWar
{
    /// <summary>
    /// ミニマップクラス
    /// 入力した座標はローカル座標へ変換される。
    /// </summary>
    public class UIStageMiniMap : EllaVik.UIImage
    {
        int _marginX = 32;
        int _marginY = 32;
        int _miniMapUnit = 4; // 地形1マスをミニマップで表現するサイズ
        int _miniMapRangeW = 30; // ミニマップに表示する範囲
        int _miniMapRangeH = 17; // ミニマップに表示する範囲

        public void Init(string canvasName)
        {
            Canvas canvas = EllaVik.UtilUI.InitCanvas(canvasName);
            this.transform.SetParent(canvas.transform, false);
            InitBG();
            RectTransform rt = base.GetComponent<Image>().rectTransform;
            Vector2 vector = rt.sizeDelta;
            rt.localPosition = EllaVik.UtilPos.RightTop(vector.x, vector.y, this._marginX, this._marginY);
            // Four placeholder points give the looped line its corner count; UpdateRangePoints
            // replaces them once the panel is positioned.
            Vector3[] poss = new Vector3[]
            {
                Vector3.zero, Vector3.zero, Vector3.zero, Vector3.zero,
            };
            EllaVik.UILine uiLine = this.gameObject.AddComponent<EllaVik.UILine>();
            uiLine.transform.SetParent(this.transform, false);
            uiLine.Init(canvasName, poss, this._miniMapUnit, new UnityEngine.Color(1, 0, 0, 1));
            uiLine.SetOptForm(this._miniMapUnit, this._miniMapUnit);
            uiLine.SetOptLoop(true);
            this.UpdateRangePoints();

            // ソートオーダーを指定するならLineRendererのRendererのSortingOrderで指定できる：SpriteRendererと同じ仕組み
            uiLine.GetComponent<LineRenderer>().sortingOrder = canvas.sortingOrder;
        }

        /// <summary>
        /// マップ描画部分を作成する
        /// </summary>
        public void InitBG()
        {
            int landW = Game.Holder.StageLand.MapW , landH = Game.Holder.StageLand.MapH;
            // The texture has a one-tile border around the map; for example, a 40 by 30 map at 4
            // pixels per tile gives a 168 by 128 texture.
            int imgW = (landW + 2) * this._miniMapUnit, imgH = (landH + 2) * this._miniMapUnit;
            Sprite sprite = EllaVik.UIImage.CreateSprite(imgW, imgH);

            // The translucent gray fill shows through in the border and in any tile skipped below.
            EllaVik.UtilPixel.DrawRect(sprite.texture, new Color(0.2f,0.2f,0.2f,0.5f),0,0, imgW, imgH);
            for (int y = 0; y < landH; y++)
            {
                for (int x = 0; x < landW; x++)
                {
                    // Lands is a flat row-major array holding MapW times MapH entries.
                    int index = x + y * landW;
                    int landIndex = Game.Holder.StageLand.Lands[index];
                    Game.AppDataMapLand appDataMapLand = Game.Holder.AppDataMap.GetLand(landIndex);
                    // A tile whose land index has no definition keeps the background color.
                    if (appDataMapLand == null)
                    {
                        continue;
                    }
                    int imgX = (x + 1) * this._miniMapUnit;
                    int imgY = (y + 1) * this._miniMapUnit;
                    Color color = appDataMapLand.Color;
                    
                    EllaVik.UtilPixel.DrawRect(sprite.texture, color, imgX, imgY, this._miniMapUnit, this._miniMapUnit);
                 }
            }
            this.GetComponent<EllaVik.UIImage>().Init(sprite);
        }

        /// <summary>
        /// 戦闘範囲枠を更新する
        /// </summary>
        public void UpdateRangePoints()
        {
            RectTransform rt = base.GetComponent<Image>().rectTransform;
            Vector2 vector = rt.sizeDelta;
            int rangeW = this._miniMapUnit * this._miniMapRangeW;
            int rangeH = this._miniMapUnit * this._miniMapRangeH;
            // This is the bottom-left corner of the drawn map inside the panel: the panel center
            // minus half its size, plus the one-tile border.
            float miniMapMarginX = rt.localPosition.x - vector.x / 2 + this._miniMapUnit;
            float miniMapMarginY = rt.localPosition.y - vector.y / 2 + this._miniMapUnit;
            // These count how many tiles the map exceeds the view by. Half of that in pixels
            // centers the frame when the tilemap is at 0; for example, MapW 40 gives 10 tiles, and
            // 4 * 10 / 2 = 20 pixels.
            int adjMapW = Game.Holder.StageLand.MapW - this._miniMapRangeW;
            int adjMapH = Game.Holder.StageLand.MapH - this._miniMapRangeH;

            Vector3 tilemapLocalPos = Game.Holder.UITilemap.GetComponent<RectTransform>().localPosition;
            // The tilemap offset is negated and scaled so that scrolling the map by one full
            // screen moves the frame by its own width.
            float adjX = -tilemapLocalPos.x * rangeW / EllaVik.UtilUI.ScreenW + this._miniMapUnit * adjMapW / 2;
            float adjY = -(tilemapLocalPos.y) * rangeH / EllaVik.UtilUI.ScreenH + this._miniMapUnit * adjMapH / 2;
            Vector3[] poss = new Vector3[]
            {
                new Vector3(adjX + miniMapMarginX + 0, adjY + miniMapMarginY, 0),
                new Vector3(adjX + miniMapMarginX + rangeW, adjY + miniMapMarginY, 0),
                new Vector3(adjX + miniMapMarginX + rangeW, adjY + miniMapMarginY + rangeH, 0),
                new Vector3(adjX + miniMapMarginX + 0, adjY + miniMapMarginY + rangeH, 0),
            };
            base.GetComponent<EllaVik.UILine>().SetPositions(poss);
        }

        void Start()
        {
        }
        void Update()
        {
            this.UpdateRangePoints();
        }
    }

}
