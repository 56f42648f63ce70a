/*
 * Builds the stage screen's unit-related UI from shared game data read through Holder.
 * UIStageUnitInfo is a text panel for one unit index: each Update refreshes the 2x2 land sprites
 * under that unit, rebuilds the stat line, resizes and pins the panel to the top-left, and fades
 * out a large unit image that Show places beside the panel. UIStageTileMark adds its own tilemap
 * and pulses queued colors on map cells each frame until ResetColor. UIStageUnit is one unit's map
 * view, with an HP bar, state icons, a leader badge, floating numbers, removal and move
 * animations. It finds its data index each frame through Holder. UIStageUnitManagement creates and
 * destroys those views in the same order as the stage unit data.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Tilemaps;
using TalroTix;
using EllaVik;
using Game;

namespace SceneWar {
	/// <summary>
	/// The panel is built once by Init, then driven by Show/Hide; Update must run with a valid
	/// _index because every part reads Holder by that index.
	/// </summary>
	public class UIStageUnitInfo : UITextPanel {
		/// <summary>
		/// These hide the base class margins, so only this panel and its unit image use 32; the
		/// image's left and right placement also reuses MarginX.
		/// </summary>
		public static new int MarginX = 32;
		public static new int MarginY = 32;

		// --- private ---
		private readonly int _charaMarginY = 12;
		/// <summary>
		/// Caps for the unit image: it is drawn square, no larger than 45% of the smaller screen
		/// side or its own texture.
		/// </summary>
		private readonly int _charaWBase = (int)(UtilUI.ScreenW * 0.45f);
		private readonly int _charaHBase = (int)(UtilUI.ScreenH * 0.45f);
		/// <summary>
		/// The unit image stays fully opaque for _timeWaitChara seconds, then fades over
		/// _timeFadeChara seconds.
		/// </summary>
		private readonly float _timeWaitChara = 0.5f;
		private readonly float _timeFadeChara = 0.5f;

		private int _index;
		private string _text;
		private UIImage _uiImageChara;
		private float _timeStartChara;

		/// <summary>
		/// -1 marks "no land drawn yet", so the first AutoLand call always loads sprites, since map
		/// positions are compared against these.
		/// </summary>
		private int _landPosX = -1;
		private int _landPosY = -1;
		private GameObject _landPack;
		private List<Image> _landImageList;
		private Sprite _landSpriteVoid;

		/* base */
		public void Init(string canvasName) {
			// Land images are created before the panel is hidden, so AutoPos and AutoLand find
			// them on the first Show.
			base.Init(canvasName);
			this.InitLand();
			this.InitCharaImage();

			this.gameObject.SetActive(false);
		}
		public override void AutoText() {
			// The leading spaces push the name right, leaving room at the panel's left where
			// AutoPosLand places the land images.
			string spaceCheck = "       ";
			string bodyname = Holder.GetResolveUnitName(_index);

			int hp = Holder.GetUnitHp(_index);
			int hpMax = Holder.GetResolveUnitHpMax(_index);

			_text = string.Format("{0}{1}    HP {2}/{3}", spaceCheck, bodyname, hp, hpMax);

			int defense = Holder.GetResolveUnitDefense(_index);
			int defenseBase = Holder.GetRawUnitDefense(_index);
			_text += string.Format("  Def {0}/{1}", defense, defenseBase);

			// level
			bool userIs = Holder.GetUnitPlayerIsUser(_index);
			int levelMax = Holder.GetResolveUnitLevelMax(_index);
			// Level and Exp appear only for the user's units that can level beyond 1.
			if (userIs && levelMax >= 2) {
				int level = Holder.GetResolveUnitLevel(_index);
				int exp = Holder.GetResolveUnitExp(_index);
				_text += string.Format("  Lv {0}  Exp {1}", level, exp);
			}

			// move
			int move = Holder.GetResolveUnitMove(_index);
			string moveType = Holder.GetResolveUnitMoveType(_index);
			// Move types other than walk and fly leave the label empty, so only the number shows.
			string moveTypeText = "";
			if (moveType == AppDataUnitItem.MoveTypeWalk) {
				moveTypeText = "Walk";
			}
			if (moveType == AppDataUnitItem.MoveTypeFly) {
				moveTypeText = "Fly";
			}
			_text += string.Format("  Move {0} {1}", move, moveTypeText);

			/* common */
			this.Text.text = _text;
		}

		public override void AutoPos() {
			Vector2 panelSize = this.GetPanelSize();
			// The panel size read here must already reflect the new text, which is why Update
			// calls AutoText and AutoSize before AutoPos.
			this.SetPos(UtilPos.LeftTop(panelSize.x, panelSize.y, MarginX, MarginY));

			AutoPosLand();
		}

		public void SetIndex(int index) {
			_index = index;
		}
		/// <summary>
		/// Order matters: land and text first, then size, then position (which reads the size),
		/// then the image fade.
		/// </summary>
		public void Update() {
			this.AutoLand();
			this.AutoText();
			this.AutoSize();
			this.AutoPos();
			this.UpdateCharaImage();
		}

		private void OnDestroy() {
			this.FinishLand();
		}

		// ---
		public void Show(int index) {
			// Activation comes first so Update runs on a live object, and Update runs before
			// ShowCharaImage because the image's vertical position depends on the panel size.
			this.gameObject.SetActive(true);

			this.SetIndex(index);
			this.Update();

			this.ShowCharaImage();
		}
		public void Hide() {
			this.gameObject.SetActive(false);

			this.HideCharaImage();
		}

		/* character image */
		public void InitCharaImage() {
			// The panel's parent must carry a Canvas; the image is parented to that canvas, not
			// the panel, so it is positioned and hidden separately.
			Canvas canvas = this.transform.parent.gameObject.GetComponent<Canvas>();
			_uiImageChara = (new GameObject("CharaImage")).AddComponent<UIImage>();
			_uiImageChara.transform.SetParent(canvas.transform, false);
			_uiImageChara.gameObject.SetActive(false);
		}
		public void ShowCharaImage() {
			string unitId = Holder.GetUnitUnitId(_index);
			Sprite spriteChara = UIImage.LoadSprite("Image/UnitBattle/" + unitId);
			_uiImageChara.Init(spriteChara);
			_uiImageChara.gameObject.SetActive(true);

			Vector2 panelSize = this.GetPanelSize();
			// Example: a 1280x720 screen gives bases 576 and 324; a 512x512 texture then yields
			// size 324, and SetScale gets 324x324.
			int size = Math.Min(Math.Min(_charaWBase, _charaHBase), Math.Min(spriteChara.texture.width, spriteChara.texture.height));
			_uiImageChara.SetScale(size, size);

			// ----- pos -----
			// 表示直前のunitの座標を取得しておく.
			Vector2 posUnit = UtilUI.GetScreenPos(Holder.GetUIUnit(_index).GetComponent<Image>());

			// Positions are center-origin: with ScreenW 1280, size 324 and margin 32, posX = -640
			// + 162 + 32 = -446, and posY places the image below the panel plus _charaMarginY.
			int posX = -UtilUI.ScreenW/2 + size/2 + MarginX; // 左
			float posY = UtilUI.ScreenH/2 - size/2 - MarginY - panelSize.y - _charaMarginY; // 上

			// borderX and borderY bound the image's default top-left area plus a margin; a unit
			// whose screen point lies left of borderX and above borderY would be covered, so the
			// image moves right.
			int borderX = posX + size/2 + MarginX;
			float borderY = posY - (size/2 + MarginY);

			bool flagModePos = false;
			if (posUnit.x < borderX && posUnit.y > borderY) {
				flagModePos = true;
			}

			// 地形表示が出る場合はそれを考慮して画面中点での判定も追加する
			// （地形表示がunitの上部に来るのでこれで判別する）
			if (Holder.UserData.StageState.Phase != UserDataStageState.PhaseSelMapUnit && posUnit.x < 0) {
				flagModePos = true;
			}

			// 位置調整
			if (flagModePos) {
				// Mirrors the left placement: with the numbers above, posX becomes 640 - 194 =
				// 446.
				posX = UtilUI.ScreenW/2 - (size/2 + MarginX); // 右
			}

			_uiImageChara.SetPos(posX, posY);

			// alpha
			Image imageChara = _uiImageChara.GetComponent<Image>();
			Color col = imageChara.color;
			// Alpha resets to 1 here because UpdateCharaImage may have left the image faded from a
			// previous Show.
			imageChara.color = new Color(col.r, col.g, col.b, 1);

			_timeStartChara = Time.time;
		}
		/// <summary>
		/// Runs each frame from Update; it does nothing while the image is inactive, so a finished
		/// fade stays finished until the next ShowCharaImage.
		/// </summary>
		public void UpdateCharaImage() {
			if (!_uiImageChara.gameObject.activeSelf) {
				return;
			}

			float pastSec = Time.time - _timeStartChara;
			if (pastSec < _timeWaitChara) {
				return;
			}

			float checkSec = pastSec - _timeWaitChara;

			// Example: 0.75 s after Show, checkSec is 0.25, rate 0.5 and alpha 0.5; once checkSec
			// passes 0.5 the image is deactivated.
			float rate = Util.MinMax(0, checkSec/_timeFadeChara, 1);

			Image imageChara = _uiImageChara.GetComponent<Image>();
			Color col = imageChara.color;
			imageChara.color = new Color(col.r, col.g, col.b, 1-rate);

			if (checkSec > _timeFadeChara) {
				_uiImageChara.gameObject.SetActive(false);
			}
		}
		public void HideCharaImage() {
			_uiImageChara.gameObject.SetActive(false);
		}

		/* land */
		public void FinishLand() {
			_landPack = null;
			_landImageList.Clear();
			_landImageList = null;
			_landSpriteVoid = null;
		}
		public void InitLand() {
			// load Sprites
			_landPack = new GameObject("LandPack");
			_landPack.transform.SetParent(this.Panel.transform, false);

			// A 1x1 placeholder sprite for land cells whose tilemap position has no sprite.
			_landSpriteVoid = UIImage.CreateSprite(1, 1);

			// landImageList
			_landImageList = new List<Image>();

			int w = Holder.UITilemap.TileUnitW;
			int h = Holder.UITilemap.TileUnitH;
			Tilemap[] tilemapList = Holder.UITilemap.GetGrid().GetComponentsInChildren<Tilemap>();
			for (int i = 0; i < tilemapList.Length; i++) {
				if (tilemapList[i].name != UITilemap.LandTilemapName) {
					continue;
				}
				// Each map cell covers 2x2 tilemap cells, so four images are made per land
				// tilemap, in the same order as posArr in AutoLand.
				for (int n = 0; n < 4; n++) {
					Image image = new GameObject(string.Format("Land-${0}-${1}", i, n)).AddComponent<Image>();
					image.transform.SetParent(_landPack.transform, false);
					image.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, w);
					image.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, h);
					_landImageList.Add(image);

					// pos
					int x = (n%2*2 - 1) * w/2;
					int y = (n/2*2 - 1) * h/2;
					image.rectTransform.localPosition = new Vector3(x, y, 0);

					// sprite
					image.sprite = _landSpriteVoid;
				}
			}
		}
		public void AutoLand() {
			if (_landImageList == null) {
				return;
			}

			Tilemap[] tilemapList = Holder.UITilemap.GetGrid().GetComponentsInChildren<Tilemap>();
			int posX = Holder.GetUnitMapX(_index);
			int posY = Holder.GetUnitMapY(_index);

			// Sprites reload only when the unit's map position changes; an index change at the
			// same position keeps the cached sprites.
			if (_landPosX == posX && _landPosY == posY) {
				return;
			}
			_landPosX = posX;
			_landPosY = posY;

			// Map cell (x, y) maps to tilemap cells (2x..2x+1, 2y..2y+1); for example map (3, 1)
			// reads (6,2), (7,2), (6,3) and (7,3).
			Vector3Int[] posArr = new Vector3Int[] {
				new UnityEngine.Vector3Int(_landPosX*2+0, _landPosY*2+0, 0),
				new UnityEngine.Vector3Int(_landPosX*2+1, _landPosY*2+0, 0),
				new UnityEngine.Vector3Int(_landPosX*2+0, _landPosY*2+1, 0),
				new UnityEngine.Vector3Int(_landPosX*2+1, _landPosY*2+1, 0)
			};
			for (int i = 0; i < tilemapList.Length; i++) {
				Tilemap tilemap = tilemapList[i];
				if (tilemap.name != UITilemap.LandTilemapName) {
					continue;
				}
				for (int n = 0; n < 4; n++) {
					Sprite sprite = tilemap.GetSprite(posArr[n]);
					// Images are addressed by the tilemap's position in the child array times 4,
					// matching how InitLand indexed them.
					_landImageList[i*4+n].sprite = (sprite != null) ? sprite : _landSpriteVoid;
				}
			}
		}
		public void AutoPosLand() {
			if (_landPack != null) {
				// Places the land block's center 1.25 tile widths right of the panel's left edge;
				// the images extend a half tile either side of it.
				float x = -Panel.rectTransform.sizeDelta.x/2 + Holder.UITilemap.TileUnitW * 1.25f;
				int y = 0;
				_landPack.transform.localPosition = new UnityEngine.Vector3(x, y, 0);
			}
		}
	}
	// --------------------------------------------------
	public class UIStageTileMark : MonoBehaviour {
		/// <summary>
		/// Shared by every instance; it sets the sort order of the mark tilemap's renderer.
		/// </summary>
		private static int s_sortingOrder = 2;

		/// <summary>
		/// One queued highlight: a map cell, its color, and the alpha range it pulses through (base
		/// up to base + change).
		/// </summary>
		private class PosCol {
			public static readonly float AlphaBase = 0.6f;
			public static readonly float AlphaChange = 0.4f;

			public int x;
			public int y;
			public Color col;
			public float alphaBase;
			public float alphaChange;
		}

		// --------------------
		int _tileW;
		int _tileH;
		Tilemap _tilemap;
		
		/// <summary>
		/// Filled by SetColor and emptied only by ResetColor; DrawColor reapplies every entry each
		/// frame.
		/// </summary>
		List<PosCol> _posColList = new List<PosCol>();

		// --------------------
		void Awake() {
			// --------------------
			UITilemap uiTilemap = this.GetComponent<UITilemap>();
			// Requires a UITilemap on the same GameObject; the marks go on a separate tilemap
			// added to it.
			_tilemap = uiTilemap.AddTilemap();
			_tilemap.name = "StageTileMark";

			// --------------------
			_tileW = uiTilemap.TileW;
			_tileH = uiTilemap.TileH;
			int tileWS = uiTilemap.TileUnitW * 2;
			int tileHS = uiTilemap.TileUnitH * 2;
			int tileWHS = Math.Max(tileWS, tileHS);

			// --------------------
			TilemapRenderer tilemapRenderer = _tilemap.GetComponent<TilemapRenderer>();
			tilemapRenderer.sortingOrder = s_sortingOrder;

			// --------------------
			Color ColorAlphaOnly = new Color(0, 0, 0, 0);
			Color ColorLight = new Color(1, 1, 1, 1);

			// Example: a TileUnitW and TileUnitH of 32 give a 64x64 texture with a 4-pixel
			// transparent edge around a 56x56 white square.
			int edgeSize = tileWHS / 16;
			int markWS = tileWS - (edgeSize * 2);
			int markHS = tileHS - (edgeSize * 2);

			Texture2D texture = new Texture2D(tileWS, tileHS);
			UtilPixel.DrawRect(texture, ColorAlphaOnly, 0, 0, tileWS, tileHS);
			UtilPixel.DrawRect(texture, ColorLight, edgeSize, edgeSize, markWS, markHS);
			// Point filtering keeps the square's edges sharp when scaled.
			texture.filterMode = FilterMode.Point;

			// A pixels-per-unit of 1 makes one texture pixel one world unit.
			Sprite sprite = Sprite.Create(texture, new Rect(0, 0, tileWS, tileHS), new Vector2(0.5f, 0.5f), 1);

			// --------------------
			int per = StageTileLayout.Per;
			int centerX = tileWS/4;
			int centerY = tileHS/4;

			for (int y = 0; y < _tileH; y++) {
				for (int x = 0; x < _tileW; x++) {
					// Only cells whose x and y are both multiples of Per get a tile; these are the
					// cells SetColor and DrawColor address via map coordinates times Per.
					if (x % per != 0 || y % per != 0) {
						continue;
					}

					Tile tile = Tile.CreateInstance<Tile>();
					tile.sprite = sprite;
					// Tiles start fully transparent, so nothing shows until DrawColor colors them.
					tile.color = new Color(0, 0, 0, 0);

					_tilemap.SetTile(new Vector3Int(x, y, 0), tile);
					// Clearing the tile flags removes the color and transform locks, which lets
					// SetColor and SetTransformMatrix change this tile later.
					_tilemap.SetTileFlags(new Vector3Int(x, y, 0), TileFlags.None);

					// Shifts each tile by a quarter of the texture size on both axes.
					Matrix4x4 matrix = Matrix4x4.Translate(new Vector3(centerX, centerY, 0));
					_tilemap.SetTileFlags(new Vector3Int(x, y, 0), TileFlags.None);
					_tilemap.SetTransformMatrix(new Vector3Int(x, y, 0), matrix);
				}
			}
		}
		void OnDestroy() {
			_tilemap = null;
		}

		// --------------------
		public void SetColor(int mapX, int mapY, Color col) {
			// Uses the default pulse from 0.6 to 1.0 of the color's own alpha.
			this.SetColor(mapX, mapY, col, PosCol.AlphaBase, PosCol.AlphaChange);
		}
		public void SetColor(int mapX, int mapY, Color col, float alphaBase, float alphaChange) {
			int per = StageTileLayout.Per;

			// Ignores map cells outside the tilemap, measured in tilemap cells after multiplying
			// by Per.
			if (mapX < 0 || _tileW <= mapX*per) {
				return;
			}
			if (mapY < 0 || _tileH <= mapY*per) {
				return;
			}

			PosCol posCol = new PosCol();
			posCol.x = mapX;
			posCol.y = mapY;
			posCol.col = col;
			posCol.alphaBase = alphaBase;
			posCol.alphaChange = alphaChange;
			// Entries are only added, never merged; several entries for one cell are all drawn,
			// and the last in the list wins.
			_posColList.Add(posCol);
		}
		public void DrawColor() {
			int per = StageTileLayout.Per;

			// 2π divided by 1.32 gives a sine with a 1.32-second period; rate then swings between
			// 0 and 1.
			double spin = (2 * Math.PI) / 1.32; // 2πf (f = 1/sec)
			float rate = (float)(Math.Sin(Time.time * spin) + 1.0f)/2.0f;
			for (int i = 0; i < _posColList.Count; i++) {
				PosCol posCol = _posColList[i];
				Color col = posCol.col;
				float alpha = posCol.alphaBase + rate * posCol.alphaChange;
				// Example: col.a 1 with defaults gives alpha 0.6 at rate 0 and 1.0 at rate 1; the
				// alpha is multiplied, so a half-transparent color pulses between 0.3 and 0.5.
				col.a *= alpha;

				int x = posCol.x*per;
				int y = posCol.y*per;

				_tilemap.SetColor(new Vector3Int(x, y, 0), col);
			}
		}
		/// <summary>
		/// Clears the queue and makes every cell transparent, so highlights vanish at once instead
		/// of waiting for a later DrawColor.
		/// </summary>
		public void ResetColor() {
			_posColList.Clear();

			Color ColorAlphaOnly = new Color(0, 0, 0, 0);
			for (int y = 0; y < _tileH; y++) {
				for (int x = 0; x < _tileW; x++) {
					_tilemap.SetColor(new Vector3Int(x, y, 0), ColorAlphaOnly);
				}
			}
		}

		// --------------------
		private void Update() {
			// 常時update. 
			this.DrawColor();
		}
	}
	// --------------------------------------------------
	public class UIStageUnit : MonoBehaviour {
		/// <summary>
		/// Child renderers built in Init: the HP bar pair, leader badge, and four state icons shown
		/// or hidden each frame.
		/// </summary>
		private SpriteRenderer _panelHpFront;
		private SpriteRenderer _panelHpBack;
		private SpriteRenderer _panelLeader;
		private SpriteRenderer _panelEnd;
		private SpriteRenderer _panelDefense;
		private SpriteRenderer _panelRange;
		private SpriteRenderer _panelMove;

		private string _pathUnitBase = "Prefab/UnitMap/";
		/// <summary>
		/// Logical size in world units of a unit's square, used to lay out the HP bar, leader badge
		/// and floating text.
		/// </summary>
		private int baseWH = 64;
		private string _pathHpFront = "Image/UnitState/unit_hp_front";
		private string _pathHpBack = "Image/UnitState/unit_hp_back";
		private int paddingHpX = 2;
		private string _pathLeader = "Image/UnitState/unit_leader";
		private string _pathEnd = "Image/UnitState/unit_end";
		private string _pathDefense = "Image/UnitState/unit_defense";
		private string _pathRange = "Image/UnitState/unit_range";
		private string _pathMove = "Image/UnitState/unit_move";

		private static float _moveSec = 0.15f;
		/// <summary>
		/// Selectable per-step move times; MoveFastSec starts at index 2, 0.1 s per step, against
		/// 0.15 s for a normal move.
		/// </summary>
		public  static float[] MoveFastSecArr = { 0.15f, 0.125f, 0.1f, 0.075f, 0.05f };
		public  static float MoveFastSec = MoveFastSecArr[2];

		// --------------------
		public void Init(UserDataStageUnitItem userUnit) {
			// --------------------
			string unitId = userUnit.GetUnitId();

			// --------------------
			// unit本体
			GameObject go = MonoBehaviour.Instantiate(Resources.Load<GameObject>(_pathUnitBase + unitId));
			// Child renderers get VisibleInsideMask too, so the model and its decorations are
			// clipped by the same mask setup.
			UtilUI.SetMaskEnable(go);
			this.gameObject.name += " - " + unitId;

			// タッチ用にImageをつけておく.
			this.gameObject.AddComponent<UnityEngine.UI.Image>().color = new UnityEngine.Color(1, 0, 0, 0);

			// parent
			go.transform.SetParent(this.transform, false);

			// --------------------
			this.InitHp();
			// HP renderers are created before the state icons and leader badge; children added
			// later usually draw over earlier ones in the same sorting order.
			this.InitState();

			this.InitLeader();	
		}

		// --------------------
		public SpriteRenderer InitSpriteRenderer(string name, string pathResource) {
			// 装飾の準備
			SpriteRenderer spriteRenderer = (new GameObject(name)).AddComponent<SpriteRenderer>();
			spriteRenderer.transform.SetParent(this.transform, false);
			spriteRenderer.maskInteraction = SpriteMaskInteraction.VisibleInsideMask;

			Sprite sprite = Resources.Load<Sprite>(pathResource);
			spriteRenderer.sprite = sprite;

			// デフォルトで64x64pixが1となる。単に描画するだけならscaleを変えればよいが、Imageの比率を維持しなければならない
			// 変更値を掛け合わせて64x64になるようにする
			float scale = sprite.pixelsPerUnit;
			// The sprite's world size is pixels divided by pixelsPerUnit, so scaling by
			// pixelsPerUnit makes it as many units as pixels; a 64-pixel icon then fills baseWH.
			spriteRenderer.transform.localScale = new Vector3(scale, scale); // 対ピクセル比率を保つのでxxxだけいじることはできない

			// compoを返して、パーツの調整は呼び出し元でやってもらう
			return spriteRenderer;
		}

		// --------------------
		private void Update() {
			// Each update first looks up this view's unit index and returns if it is -1, for
			// example after the unit's data is gone.
			this.UpdateHp();
			this.UpdateState();
			this.UpdateLeader();
		}

		// --------------------
		public async Cysharp.Threading.Tasks.UniTask EffectDamage(int num) {
			await this.EffectNum(num, new Color(1.0f, 0, 0, 1));
		}
		public async Cysharp.Threading.Tasks.UniTask EffectHeal(int num) {
			await this.EffectNum(num, new Color(1.0f, 1.0f, 0, 1));
		}
		public async Cysharp.Threading.Tasks.UniTask EffectEffectGood(int num) {
			await this.EffectNum(num, new Color(0, 1.0f, 1.0f, 1));
		}
		public async Cysharp.Threading.Tasks.UniTask EffectStartDamage(int num) {
			await this.EffectNum(num, new Color(1.0f, 0, 1.0f, 1));
		}
		public async Cysharp.Threading.Tasks.UniTask EffectStartHeal(int num) {
			await this.EffectNum(num, new Color(0, 1.0f, 0, 1));
		}
		/// <summary>
		/// Awaiting this keeps the caller paused for about 0.5 s while the number floats; the text
		/// is destroyed afterwards.
		/// </summary>
		public async Cysharp.Threading.Tasks.UniTask EffectNum(int num, Color color) {
			// --------------------
			float FPS = 60;
			float frameSec = 1.0f / FPS;

			// --------------------
			float timeStart = Time.time;
			float timeMax = 0.5f;

			// --------------------
			// ↑に行きながら消えていくDamageを表示する
			UIText uiText = (new GameObject("DamageText")).AddComponent<UIText>();
			uiText.Init(this.transform);
			// Font size is half of baseWH, 32 units.
			uiText.SetText(num.ToString(), UtilUI.FontDefault, (int)(baseWH*0.5f), color);
			uiText.SetPos(0, 0);
			uiText.SetFrame(new Color(1, 1, 1, 1), 2);

			float timeDiff;
			do {
				timeDiff = Time.time - timeStart;
				// timeDiff is read before the one-frame delay, so the final pass has rate 1: the
				// text is back at y 0 with alpha 0 just before removal.
				await Cysharp.Threading.Tasks.UniTask.Delay(TimeSpan.FromSeconds(frameSec), false, Cysharp.Threading.Tasks.PlayerLoopTiming.Update);

				float rate = Util.MinMax(0, timeDiff/timeMax, 1);

				// Follows half a sine: at rate 0.5 the text is baseWH (64) units up, and it sinks
				// back toward 0 as it fades.
				float y = (float)(Math.Sin(Math.PI*rate)*baseWH);
				uiText.SetPos(0, y);
				uiText.SetAlpha(1-rate);
			} while (timeDiff < timeMax);
		
			UnityEngine.Object.Destroy(uiText.gameObject);
		}
		/// <summary>
		/// Quartic ease-out: returns b + c·(1 - (1 - t/d)^4), so with b 0, c 1, d 1, t 0.5 gives
		/// 0.9375.
		/// </summary>
		private float EaseOut(float t, float b, float c, float d) {
			t /= d;
			t--;
			return -c * (t * t * t * t - 1) + b;
		}
		/// <summary>
		/// Quartic ease-in: returns b + c·(t/d)^4.
		/// </summary>
		private float EaseIn(float t, float b, float c, float d) {
			t /= d;
			return c * t * t * t * t + b;
		}
		/// <summary>
		/// Grows the unit to up to double size over 0.2 s while fading direct children's
		/// SpriteRenderer and Image alpha to 0; the GameObject itself is not destroyed here.
		/// </summary>
		public async Cysharp.Threading.Tasks.UniTask EffectRemove() {
			// --------------------
			float FPS = 60;
			float frameSec = 1.0f / FPS;

			// --------------------
			float timeStart = Time.time;
			float timeMax = 0.2f;

			// --------------------
			float timeDiff;
			do {
				timeDiff = Time.time - timeStart;
				await Cysharp.Threading.Tasks.UniTask.Delay(TimeSpan.FromSeconds(frameSec), false, Cysharp.Threading.Tasks.PlayerLoopTiming.Update);

				float rate = Util.MinMax(0, timeDiff/timeMax, 1);
				float rateEase = this.EaseOut(rate, 0, 1, 1);

				this.transform.localScale = new Vector3(1+rateEase, 1+rateEase, 1);
				// Only direct children are faded; the touch Image on this object keeps its own
				// alpha, which is already 0.
				foreach (Transform transform in this.transform) {
					SpriteRenderer spriteRenderer = transform.GetComponent<SpriteRenderer>();
					if (spriteRenderer) {
						Color col = spriteRenderer.color;
						col.a = (1-rateEase);
						spriteRenderer.color = col;
					}

					Image imageRenderer = transform.GetComponent<Image>();
					if (imageRenderer) {
						Color col = imageRenderer.color;
						col.a = (1-rateEase);
						imageRenderer.color = col;
					}

				}
			} while (timeDiff < timeMax);
		}
		// ----------
		public void ApplyMapPos(int mapX, int mapY) {
			UITilemap uiTilemap = this.GetComponentInParent<UITilemap>();
			// The parent chain must contain a UITilemap; the position is the world center of the
			// map cell.
			this.transform.position = uiTilemap.GetCellCenterWorldPer(mapX, mapY);
		}
		public async Cysharp.Threading.Tasks.UniTask MoveTo(List<Vector2Int> mapPosArr, bool isFast) {
			await this.GetComponentInParent<UITilemap>().MoveObjArr(mapPosArr, isFast ? MoveFastSec : _moveSec, 
				(Vector3 vecMix, int index, float ratePost) => {
					this.transform.position = vecMix;
				},
				(int x, int y) => {
					// Writes each reached cell back to the unit data, looked up by this view's
					// index, so the data follows the unit as it walks.
					int unitIndex = Holder.FindUnitIndexFromUIUnit(this);
					UserDataStageUnitItem userUnit = Holder.GetUserUnit(unitIndex);
					userUnit.MapX = x;
					userUnit.MapY = y;
				}
			);
		}

		// ----------
		public void InitHp() {
			_panelHpBack = this.InitSpriteRendererHp("PanelHpBack", _pathHpBack);
			_panelHpFront = this.InitSpriteRendererHp("PanelHpFront", _pathHpFront);
		}
		public SpriteRenderer InitSpriteRendererHp(string name, string pathResource) {
			// 装飾の準備
			SpriteRenderer spriteRenderer = (new GameObject(name)).AddComponent<SpriteRenderer>();
			spriteRenderer.transform.SetParent(this.transform, false);
			spriteRenderer.maskInteraction = SpriteMaskInteraction.VisibleInsideMask;

			Sprite sprite = Resources.Load<Sprite>(pathResource);
			spriteRenderer.sprite = sprite;
			// Sliced mode makes the bar's size come from spriteRenderer.size, not the transform
			// scale.
			spriteRenderer.drawMode = SpriteDrawMode.Sliced;

			int sizeX = baseWH - (paddingHpX*2);
			// baseWH/8 is integer division (8) before becoming a float; posY = -(64 - 8)/2 = -28
			// pins the bar to the square's bottom edge.
			float sizeY = baseWH/8;
			int posX = 0;
			float posY = -(baseWH - sizeY)/2;
		
			spriteRenderer.size = new Vector3(sizeX, sizeY);
			spriteRenderer.transform.localPosition = new Vector3(posX, posY, 0);

			// compoを返して、パーツの調整は呼び出し元でやってもらう
			return spriteRenderer;
		}
		public void UpdateHp() {
			int unitIndex = Holder.FindUnitIndexFromUIUnit(this);
			if (unitIndex == -1) {
				return;
			}

			int hp = Holder.GetUnitHp(unitIndex);
			int hpMax = Holder.GetResolveUnitHpMax(unitIndex);

			int sizeXBase = (baseWH - (paddingHpX*2));
			// Multiplying before dividing keeps integer precision; example: hp 30 of 60 gives
			// 60*30/60 = 30.
			int sizeX = sizeXBase*hp/hpMax;

			Vector3 localPosOrg = _panelHpFront.transform.localPosition;
			// Recentering keeps the bar's left edge fixed: with width 30 of 60, posX = -(30/2) =
			// -15, so the bar spans -30 to 0.
			int posX = -((sizeXBase - sizeX)/2);
			Vector2 sizeOrg = _panelHpFront.size;

			_panelHpFront.size = new Vector3(sizeX, sizeOrg.y);
			_panelHpFront.transform.localPosition = new Vector3(posX, localPosOrg.y, localPosOrg.z); // sizeの変更とセットでposの変更（左詰め的に）
		}

		// ----------
		public void InitLeader() {
			_panelLeader = this.InitSpriteRenderer("PanelLeader", _pathLeader);

			// baseWH*3/8 is 24, so the badge's center sits at (-20, 20), the square's top-left
			// corner.
			int posX = -baseWH/2 +(baseWH*3/8)/2;
			int posY = baseWH/2 - (baseWH*3/8)/2;
			_panelLeader.transform.localPosition = new Vector3(posX, posY, 0);
		}
		public void UpdateLeader() {
			int unitIndex = Holder.FindUnitIndexFromUIUnit(this);
			if (unitIndex == -1) {
				return;
			}

			bool isLeader = Holder.GetResolveUnitIsLeader(unitIndex);

			if (isLeader != _panelLeader.gameObject.activeSelf) {
				_panelLeader.gameObject.SetActive(isLeader);
			}

			// 回転エフェクト
			if (isLeader) {
				// 回転
				_panelLeader.transform.Rotate(0, 0, Time.deltaTime*100);

				// 原点を追加して拡大率調整
				float scaleBase = _panelLeader.sprite.pixelsPerUnit;

				double spin = (2 * Math.PI);
				// The sine has a 1-second period, so rate stays between 0.6 and 1.0; the badge's
				// scale then ranges from 0.66 to 1.1 times its pixel scale.
				float rate = (float)(Math.Sin(Time.time * spin) + 4.0f)/5.0f; // 周期ごとに max 1, min 0.6
				
				float scale = rate * 1.1f;
				_panelLeader.transform.localScale = new Vector3(scaleBase*scale, scaleBase*scale, 1.0f);

				// alpha
				float alpha = (float)(Math.Sin(Math.PI * Time.time * 2.0f) + 4.0f)/5.0f;
				_panelLeader.color = new Color(1, 1, 1, alpha);
			}
		}

		// ----------
		public void InitState() {
			_panelEnd = this.InitSpriteRenderer("PanelEnd", _pathEnd);
			_panelDefense = this.InitSpriteRenderer("PanelDeffense", _pathDefense);
			_panelRange = this.InitSpriteRenderer("PanelRange", _pathRange);
			_panelMove = this.InitSpriteRenderer("PanelMove", _pathMove);
		}
		public void UpdateState() {
			int unitIndex = Holder.FindUnitIndexFromUIUnit(this);
			if (unitIndex == -1) {
				return;
			}

			// --------------------
			// end
			bool isViewEnd = Holder.GetUnitIsActionEnd(unitIndex);
			// SetActive is called only when the wanted state differs, so unchanged frames skip it.
			if (isViewEnd != _panelEnd.gameObject.activeSelf) {
				_panelEnd.gameObject.SetActive(isViewEnd);
			}

			// defense
			bool isViewDefense = Holder.GetUnitModDefense(unitIndex) > 0;
			if (isViewDefense != _panelDefense.gameObject.activeSelf) {
				_panelDefense.gameObject.SetActive(isViewDefense);
			}

			// range & move
			List<string> stateList = new List<string>();
			if (Holder.GetUnitModRange(unitIndex) > 0) {
				stateList.Add("range");
			}
			if (Holder.GetUnitModMove(unitIndex) > 0) {
				stateList.Add("move");
			}

			int stateCount = stateList.Count;
			string modState = null;
			if (stateCount > 0) {
				// Active range and move icons take turns every 0.75 s; with both active, the floor
				// of Time.time/0.75 modulo 2 picks range on even slots and move on odd ones, and
				// with one active it always shows.
				modState = stateList[(int)(Time.time/0.75f)%stateCount];
			}

			bool isViewRange = (modState == "range");
			if (isViewRange != _panelRange.gameObject.activeSelf) {
				_panelRange.gameObject.SetActive(isViewRange);
			}
			bool isViewMove = (modState == "move");
			if (isViewMove != _panelMove.gameObject.activeSelf) {
				_panelMove.gameObject.SetActive(isViewMove);
			}
		}
	}
	// --------------------------------------------------
	public class UIStageUnitManagement {
		/// <summary>
		/// Views are stored in the order of Holder.UserData.StageUnit.Data at InitUnit, so an index
		/// here is meant to match a unit data index.
		/// </summary>
		public List<UIStageUnit> Data;

		/* base */
		public UIStageUnitManagement() {
			this.Data = new List<UIStageUnit>();
		}
		~UIStageUnitManagement() {
			this.Data = null;
		}

		// ---
		public void InitUnit(UITilemap uiTilemap) {
			List<UserDataStageUnitItem> unitState = Holder.UserData.StageUnit.Data;
			for (int i = 0; i < unitState.Count; i++) {
				// Each unit view is created, parented to the grid and placed at its stored map
				// cell before being added to the list.
				UIStageUnit unit = this.PutUnit(uiTilemap, unitState[i]);
				this.Data.Add(unit);
			}
		}
		public UIStageUnit PutUnit(UITilemap uiTilemap, UserDataStageUnitItem unitData) {
			UIStageUnit unit = (new GameObject("UIStageUnit")).AddComponent<UIStageUnit>();
			// Parenting to the grid puts the view under the UITilemap, which ApplyMapPos and
			// MoveTo find with GetComponentInParent.
			unit.transform.SetParent(uiTilemap.GetGrid().transform, false);

			unit.Init(unitData);

			unit.ApplyMapPos(unitData.MapX, unitData.MapY);
			return unit;
		}

		// ---
		public void RemoveUnit(int index) {
			// Out-of-range indexes log an error and change nothing.
			if (index < 0 || this.Data.Count <= index) {
				Debug.LogError(string.Format("Delete Unit: index {0} is illegal.", index));
				return;
			}

			// Destroy takes effect at the end of the frame, while RemoveAt shifts later views down
			// by one at once.
			UnityEngine.Object.Destroy(this.Data[index].gameObject);
			this.Data.RemoveAt(index);
		}
		public void RemoveAllUnit() {
			// Removing from the back means RemoveAt never shifts an index still waiting to be
			// removed.
			for (int i = this.Data.Count-1; 0 <= i; i--) {
				this.RemoveUnit(i);
			}
		}

	}
}
