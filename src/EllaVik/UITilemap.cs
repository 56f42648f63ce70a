/*
 * Builds a tile map inside a UI canvas, picks cells from clicks and moves the map or animates
 * objects across cells. Init builds the chain canvas, SortingGroup, this object (a transparent
 * Image sized to the whole map, carrying the click and drag components) and Grid. AddTilemap adds
 * Tilemaps under that Grid, and every cell conversion goes through the first of them. So Init must
 * run first and a Tilemap must exist before any lookup. Cells can be grouped TilePer by TilePer
 * into blocks, which the Per methods address.
 */
using System;
using TalroTix;
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Rendering;
using UnityEngine.Tilemaps;
using UnityEngine.UI;

namespace EllaVik
{
    /// <summary>
    /// Tile単位でマス状のマップを作る
    /// </summary>
    public class UITilemap : MonoBehaviour
    {
        #region フィールド関数
        /// <summary>
        /// 何ピクセルごとにタイル（グリッド）とみなすか
        /// </summary>
        public int TileUnitW;
        public int TileUnitH;

        /// <summary>
        /// グリッド数
        /// </summary>
        public int TileW;
        public int TileH;

        /// <summary>
        /// [ex] マスを何個単位で集合させ・分解させるか (PER=2なら、2x2のマスを1グループに集合させる)
        /// </summary>
        public int TilePer;

        /// <summary>
        /// TilemapのGridをどこに配置するか
        /// </summary>
        public int OriginX;
        public int OriginY;

        /// <summary>
        /// Tilemap本体のズレ量
        /// </summary>
        public int TilemapX;
        public int TilemapY;

        /// <summary>
        /// Tilemapのマスクのズレ量
        /// </summary>
        public int OffsetX;
        public int OffsetY;

        /// <summary>
        /// マスクの幅・高さ
        /// </summary>
        public int MaskW;
        public int MaskH;

        /// <summary>
        /// 追加するTilemapの名前
        /// </summary>
        public static readonly string LandTilemapName = "LandTilemap";
        #endregion

        #region 初期化関数

        public void Init(string canvasName, int tileUnitW, int tileUnitH, int tileW, int tileH, int tilePer)
        {
            var canvas = UtilUI.InitCanvas(canvasName);
            transform.SetParent(canvas.transform, false);

            TileUnitW = tileUnitW;
            TileUnitH = tileUnitH;

            TileW = tileW;
            TileH = tileH;

            TilePer = tilePer;

            // Float division keeps odd sizes exact: TileW 20 with 32-pixel tiles gives -320, and
            // TileW 5 gives -80. Cell (0,0) therefore sits at the lower-left corner of a map
            // centred on this object.
            OriginX = -(int)(TileW / 2f * TileUnitW);
            OriginY = -(int)(TileH / 2f * TileUnitH);

            // These are only stored here as defaults; the actual mask object is created by
            // AddRectMask, which replaces them.
            MaskW = Screen.width;
            MaskH = Screen.height;

            //ソートグループを作成
            var sort = new GameObject("SortingGroup").AddComponent<SortingGroup>();
            sort.transform.SetParent(canvas.transform, false);

            //自身をソートグループに入れる
            var image = gameObject.AddComponent<UnityEngine.UI.Image>();
            transform.SetParent(sort.transform, false);

            //見た目としては、絶対に可視状態にならない作りにする
            image.color = new Color(1, 0, 0, 0);
            // The rect covers the whole map, e.g. 32 × 20 = 640 wide, which is the area where
            // clicks and drags can land.
            var rt = GetComponent<RectTransform>();

            rt.localPosition = new Vector3(0, 0, 0);
            rt.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, TileUnitW * TileW);
            rt.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, TileUnitH * TileH);

            var grid = new GameObject("Grid").AddComponent<Grid>();
            // One grid cell equals one tile in canvas units, so WorldToCell and GetCellCenterWorld
            // work in the same pixel scale as the map rect.
            grid.cellSize = new Vector3Int(TileUnitW, TileUnitH, 0);
            grid.transform.SetParent(transform, false);
        }

        /// <summary>
        /// ソートグループの取得
        /// ターン制のモードで、キャラクターの描画レイヤーを制御する際などに使う
        /// </summary>
        public SortingGroup GetSortingGroup()
        {
            // The search includes this object, but only the group created in Init lies on the
            // parent path. The group that AddRectMask puts on the Grid is a child and is not
            // found.
            return gameObject.GetComponentInParent<SortingGroup>();
        }

        public Grid GetGrid()
        {
            // Returns the Grid made in Init, or null before Init.
            return gameObject.GetComponentInChildren<Grid>();
        }

        public Tilemap GetTilemapTop()
        {
            // "Top" is the first Tilemap found depth-first under the Grid, normally the first one
            // AddTilemap created. All cell conversions use it, and it is null until AddTilemap has
            // run.
            return GetGrid().gameObject
                .GetComponentInChildren<Tilemap>();
        }

        /// <summary>
        /// Grid配下にTilemapを追加する
        /// マスクの内側のみ描画される
        /// </summary>
        public Tilemap AddTilemap()
        {
            // Every added tilemap gets the same name and the same Origin offset, so they all share
            // one cell layout.
            var tilemap = new GameObject(LandTilemapName).AddComponent<Tilemap>();
            tilemap.transform.SetParent(GetGrid().transform, false);
            tilemap.gameObject.AddComponent<TilemapRenderer>();

            //タイルの座標が変化している場合、整合する必要がある
            tilemap.transform.localPosition = new Vector3(OriginX, OriginY, 0);

            //マスク効果
            tilemap.GetComponent<TilemapRenderer>().maskInteraction = SpriteMaskInteraction.VisibleInsideMask;
            return tilemap;
        }

        public Vector3 GetCellCenterWorld(int mapX, int mapY)
        {
            return GetTilemapTop().GetCellCenterWorld(new Vector3Int(mapX, mapY, 0));
        }

        /// <summary>
        /// 一定区画分のタイルの中央座標を取得
        /// </summary>
        public Vector3 GetCellCenterWorldPer(int mapX, int mapY)
        {
            // Example with TilePer 2: block (3,1) spans cells (6,2) to (7,3). The midpoint of
            // those two cell centres is the block centre. With TilePer 1 both cells are the same,
            // so this equals the single cell centre.
            Vector3Int cellPosS = new Vector3Int(mapX * TilePer, mapY * TilePer, 0);
            Vector3Int cellPosE = new Vector3Int(mapX * TilePer + (TilePer - 1), mapY * TilePer + (TilePer - 1), 0);
            var map = GetTilemapTop();
            var vecS = map.GetCellCenterWorld(cellPosS);
            var vecE = map.GetCellCenterWorld(cellPosE);
            return (vecS + vecE) / 2;
        }

        #endregion

        #region クリック検出・ドラッグ

        /// <summary>
        /// クリック検出 -> マスのXY値を返す
        /// </summary>
        public void AddClick(Action<int, int> act)
        {
            // Each call adds another UIClickable, so callbacks accumulate on this object until
            // RemoveAllClick removes them.
            gameObject.AddComponent<UIClickable>().OnClickCallback = (eventData) =>
            {
                var vec = GetCellPos(eventData);
                act.Invoke(vec.x, vec.y);
            };
        }

        /// <summary>
        /// クリック検出 -> マスのXY値を返す
        /// ブロック単位に変換して返す
        /// </summary>
        public void AddClickPer(Action<int, int> act)
        {
            gameObject.AddComponent<UIClickable>().OnClickCallback = (eventData) =>
            {
                var vec = GetCellPos(eventData);
                // Integer division turns a cell into its block, e.g. cells 4 and 5 both become
                // block 2 when TilePer is 2.
                vec.x /= TilePer;
                vec.y /= TilePer;

                act.Invoke(vec.x, vec.y);
            };
        }

        /// <summary>
        ///マス単位の座標を取得
        /// </summary>
        Vector3Int GetCellPos(PointerEventData eventData)
        {

            //ローカル座標
            Vector2 localPos = UtilUI.TransToLocalPos(UtilUI.GetParentCanvas<UITilemap>(this), eventData);

            if (UtilUI.CheckAspectProblem())
            {
                localPos = UtilUI.ConvertAspectProblem(localPos.x, localPos.y);
            }

            return GetTilemapTop().WorldToCell(localPos);
        }

        public void RemoveAllClick()
        {
            // Removes every UIClickable added by AddClick and AddClickPer. Destroy takes effect at
            // the end of the frame.
            foreach (var comp in GetComponents<UIClickable>())
            {
                UnityEngine.Object.Destroy(comp);
            }
        }

        #endregion

        #region マスク描画関数

        public void AddRectMask(int offsetX, int offsetY, int maskW, int maskH)
        {
            OffsetX = offsetX;
            OffsetY = offsetY;

            MaskW = maskW;
            MaskH = maskH;

            // RangeInMap reads OffsetX/OffsetY, so the movement limits follow the mask only after
            // this call. MoveMap later overwrites TilemapX/Y with this object's position.
            TilemapX = OriginX + OffsetX;
            TilemapY = OriginY + OffsetY;

            var sort = GetGrid().gameObject.AddComponent<SortingGroup>();
            var mask = new GameObject("SpriteMask").AddComponent<SpriteMask>();
            mask.transform.SetParent(GetSortingGroup().transform, false);
            mask.transform.localScale = new Vector3(MaskW, MaskH, 0);
            // The mask is centred on OffsetX/OffsetY because the sprite's pivot is at its middle.
            mask.transform.localPosition = new Vector3(OffsetX, OffsetY, 0);

            //単色で塗りつぶした正方形画像を作る(スケールを変えて使用可能)
            int texSize = 100;
            int pixelMax = texSize * texSize;
            var tex = new Texture2D(texSize, texSize);
            var cols = new Color[pixelMax];
            for (int i = 0; i < pixelMax; i++)
            {
                cols.SetValue(Color.white, i);
            }

            tex.SetPixels(cols);
            tex.Apply();
            mask.sprite = Sprite.Create(tex, new Rect(0, 0, texSize, texSize), new Vector2(0.5f, 0.5f));
        }

        #endregion

        #region 移動、カメラ関係

        /// <summary>
        /// マップを動かす
        /// 動かし過ぎを防止 (画面外を映さないようにする)
        /// </summary>
        public void MoveMap(int newX, int newY)
        {
            // The overshoot of six tiles (192 for 32-pixel tiles) lets a drag reach a little past
            // the map edge. MoveMapFit allows none.
            transform.localPosition = RangeInMap(newX, newY, TileUnitW * 6);

            // TilemapX/Y follow the clamped position, truncated to whole units.
            TilemapX = (int)transform.localPosition.x;
            TilemapY = (int)transform.localPosition.y;
        }

        /// <summary>
        /// マップを動かす
        /// 動かし過ぎを防止 (画面外を映さないようにする)
        /// </summary>
        public void MoveMapFit(int newX, int newY)
        {
            transform.localPosition = RangeInMap(newX, newY, 0);

            TilemapX = (int)transform.localPosition.x;
            TilemapY = (int)transform.localPosition.y;
        }

        /// <summary>
        /// マップを動かす時のX,Yの移動量を調べる
        /// 適切な範囲内に収める
        /// </summary>
        public Vector3Int RangeInMap(int newX, int newY, int overSize)
        {
            // Example with a screen width of 1280, a 60-tile map of 32 px (1920 wide), offset 0
            // and overshoot 0: the X range is -960+640 = -320 to 960-640 = 320. That keeps the map
            // edge at the screen edge. If the map is narrower than the screen, the lower limit
            // exceeds the upper, and because the upper check runs last the value ends at XRange1.
            int centerX = UtilUI.ScreenW / 2;
            int centerY = UtilUI.ScreenH / 2;

            int XRange0 = -1 * TileUnitW * TileW / 2 + OffsetX + centerX - overSize;
            int XRange1 = TileUnitW * TileW / 2 + OffsetX - centerX + overSize;

            int YRange0 = -1 * TileUnitH * TileH / 2 + OffsetY + centerY - overSize;
            int YRange1 = TileUnitH * TileH / 2 + OffsetY - centerY + overSize;

            if (newX < XRange0)
            {
                newX = XRange0;
            }

            if (newX > XRange1)
            {
                newX = XRange1;
            }

            if (newY < YRange0)
            {
                newY = YRange0;
            }

            if (newY > YRange1)
            {
                newY = YRange1;
            }

            return new Vector3Int(newX, newY, 0);
        }

        /// <summary>
        /// マスの境界ではなく、マスの中央に寄せる
        /// </summary>
        public void MoveMapToCenterPer(int mapX, int mapY)
        {
            var vecCenter = GetCellCenterWorldPer(mapX, mapY);

            var nowV3 = GetComponent<RectTransform>().localPosition;
            // Block centres are scaled by the ratio of real screen pixels to UtilUI's screen size,
            // e.g. 1920/1280 = 1.5.
            float rateX = (Screen.width * 1f / UtilUI.ScreenW);
            float rateY = (Screen.height * 1f / UtilUI.ScreenH);
            // The map shifts by the negative of the scaled block centre plus the mask offset, then
            // MoveMapFit clamps the result with no overshoot.
            var vecMove = new Vector2(nowV3.x - vecCenter.x * rateX + OffsetX, nowV3.y - vecCenter.y * rateY + OffsetY);
            MoveMapFit((int)vecMove.x, (int)vecMove.y);
        }

        /// <summary>
        /// ドラッグを有効化する
        /// </summary>
        public void UseDraggable()
        {
            // Each call adds another UIDraggable; the single _isDraggable flag gates all of them.
            _isDraggable = true;
            var draggable = gameObject.AddComponent<UIDraggable>();
            draggable.OnBeginDragCallback = (vec, eventData) =>
            {
            };

            draggable.OnDragCallback = (vec, eventData) =>
            {
                // While stopped, drag events still arrive but are ignored. vec is used as the
                // target position and is clamped by MoveMap.
                if (!_isDraggable) { return; }
                MoveMap((int)vec.x, (int)vec.y);
            };

            draggable.OnEndDragCallback = (vec, eventData) =>
            {
                if (!_isDraggable) { return; }
                MoveMap((int)vec.x, (int)vec.y);
            };
        }

        bool _isDraggable = false;

        public void StopDraggable()
        {
            _isDraggable = false;
        }

        public void RestartDraggable()
        {
            _isDraggable = true;
        }

        #endregion

        #region 通用して動かす

        /// <summary>
        /// 動かす
        /// </summary>
        public async UniTask MoveObj(int xPre, int yPre, int xPost, int yPost, float timeMax, Action<Vector3, float> actMove, Action<int, int> actEnd)
        {
            // Polls about every 1/120 s. The real number of steps depends on how often the delay
            // resumes, not on this constant.
            var fps = 120f;
            float frameSec = 1f / fps;
            var timeStart = Time.time;

            while (true)
            {
                // timeDiff is read before the delay and rateTime is clamped to 1. With timeMax 0.5
                // and timeDiff 0.25, the object sits halfway. The loop exits only after a call
                // with timeDiff ≥ timeMax, so the final actMove always receives rateTime 1 at the
                // destination block centre.
                var timeDiff = (Time.time - timeStart);
                await UniTask.Delay(TimeSpan.FromSeconds(frameSec));

                float rateTime = Util.MinMax(0, timeDiff / timeMax, 1);
                float rate = 1f - rateTime;

                // Both block centres are recomputed each step, so the interpolation follows the
                // map if it moves during the animation.
                var vecTilePre = GetCellCenterWorldPer(xPre, yPre);
                var vecTilePost = GetCellCenterWorldPer(xPost, yPost);
                var vecMix = new Vector3(vecTilePre.x * rate + vecTilePost.x * rateTime,
                    vecTilePre.y * rate + vecTilePost.y * rateTime,
                    vecTilePre.z * rate + vecTilePost.z * rateTime);

                actMove(vecMix, rateTime);

                if (timeDiff >= timeMax)
                {
                    break;
                }
            }

            actEnd(xPost, yPost);
        }

        /// <summary>
        /// 動かす (配列)
        /// </summary>
        public async UniTask MoveObjArr(System.Collections.Generic.List<Vector2Int> mapPosArr, float timeMax, Action<Vector3, int, float> actMove, Action<int, int> actEnd)
        {
            // Runs one leg per consecutive pair, awaiting each for timeMax, so the total is
            // (Count-1) × timeMax. A single-entry list skips the loop and only calls actEnd. An
            // empty list makes the index below -1, and List throws ArgumentOutOfRangeException.
            for (int i = 0; i < mapPosArr.Count - 1; i++)
            {
                var posPre = mapPosArr[i];
                var posPost = mapPosArr[i + 1];
                await MoveObj(posPre.x, posPre.y, posPost.x, posPost.y, timeMax
                    , (vec, rate) =>
                    {
                        // The lambda captures i, but each leg finishes before the loop advances,
                        // so it always reports the current leg index.
                        actMove(vec, i, rate);
                    }
                    , (x, y) =>
                    {

                    });
            }

            //最後の位置に移動して、アニメーション終了
            var posLast = mapPosArr[mapPosArr.Count - 1];
            actEnd(posLast.x, posLast.y);
        }

        #endregion
    }
}
