/*
 * Builds the story text box: a full-width sliced panel at the bottom holding the message, and a
 * smaller name panel above its top-left corner. Awake creates every part, so the setters can be
 * called right after. SetMessage and SetName give each text a rect twice its measured size and
 * place its top-left at the padding. SetName also fits the name panel to the name's width and
 * hides both name parts for an empty name.
 */
using UnityEngine;
using UnityEngine.UI;

using TalroTix; //ユーティリティ関数
using EllaVik; //ユーティリティ関数

namespace SceneStory {

public class UIStoryText : MonoBehaviour {
	// 表示開始位置
	int _x = 0;
	/// <summary>
	/// Static fields are initialized before instance fields, so s_h is ready here. A center
	/// (ScreenH - s_h)/2 below the canvas origin puts the panel's bottom edge at -ScreenH/2; with
	/// ScreenH 1080, s_h is 2160/7 = 308 by integer division, the center is -386 and the bottom is
	/// -540.
	/// </summary>
	int _y = - (EllaVik.UtilUI.ScreenH - s_h) / 2;
	// サイズ
	int _w = EllaVik.UtilUI.ScreenW;
	int _h = s_h;
	static int s_h = EllaVik.UtilUI.ScreenH * 2 / 7;
	// パネル背景
	string _pathImageBG = "Image/UIParts/panel_story";
	// フォント
	string _fontName = EllaVik.UtilUI.FontDefault; // フォント名
	int _fontSize = 64;					// テキストサイズ
	Color _textColor = new Color(0.4f, 0.1f, 0, 1);
	// テキスト内パディング
	int _paddingX = 32;		
	int _paddingY = 14;		
	float _lineSpacing = 0.95f;			// 行間はデフォよりすこし狭く
	// 名前サイズ
	int _hName = s_h / 3;
	float _fontOffsetY = -10; // 行揃えのみなので下に下げる
	// 名前パネル背景
	string _pathImageNameBG = "Image/UIParts/panel_story";





	EllaVik.UIImage _uiImageBG; //背景
	Text _text; //テキスト
	EllaVik.UIImage _uiImageNameBG; //背景
	Text _textName; //テキスト


	//-----------------------------------------------------------------------------------
	// Awake
	//-----------------------------------------------------------------------------------
	void Awake() {
		Canvas canvas = EllaVik.UtilUI.InitCanvas("CanvasText");
		transform.SetParent(canvas.transform, false);
		transform.localPosition = new Vector3(_x, _y, 0);

		// Each Load call uses the image its Init created, and children added later draw over
		// earlier ones, so the message text lies above the panel.
		InitBG();
		LoadBGImage(_pathImageBG);
		InitText();
		InitName();
		LoadNameBGImage(_pathImageNameBG);
	}

	// Use this for initialization
	void Start() {
	}

	// Update is called once per frame
	void Update() {
	}

	//-----------------------------------------------------------------------------------
	// 背景パネル画像
	//-----------------------------------------------------------------------------------
	public void InitBG() {
		_uiImageBG = new GameObject("BG").AddComponent<EllaVik.UIImage>();
		_uiImageBG.transform.SetParent(this.transform, false);
		_uiImageBG.SetScale(_w, _h);
	}

	public void LoadBGImage(string pathImage) {
		Sprite sprite = EllaVik.UIImage.LoadSprite(pathImage);
		_uiImageBG.SetSprite(sprite);
		// Sliced keeps the sprite's borders at their size when the panel is scaled.
		_uiImageBG.GetComponent<UnityEngine.UI.Image>().type = Image.Type.Sliced;
	}


	//-----------------------------------------------------------------------------------
	// テキスト
	//-----------------------------------------------------------------------------------
	public void InitText() {
		_text = new GameObject("Text").AddComponent<Text>();
		_text.transform.SetParent(this.transform, false);
		_text.font = EllaVik.FontManagement.GetFont(_fontName);
		_text.fontSize = _fontSize;
		_text.alignment = TextAnchor.UpperLeft;
		_text.color = _textColor;
		_text.lineSpacing = _lineSpacing;
	}

	public void SetMessage(string message) {
		// 簡易処理なので ruby対応はしていません。

		// テキスト
		_text.text = message;
		// テキストサイズ;
		Vector2 textSize = EllaVik.UtilUI.GetTextSize(_text);
		_text.rectTransform.sizeDelta = new Vector2(textSize.x * 2, textSize.y * 2); // これは拡大率によって余裕を持たせるための数字です。
		// The rect is twice the text size, so its half width is textSize.x; a center at textSize.x
		// - _w/2 + _paddingX puts its left edge _paddingX inside the panel. In y the same logic
		// puts its top _paddingY below the panel top, where UpperLeft text starts.
		_text.rectTransform.localPosition = new Vector3(textSize.x - _w / 2 + _paddingX, -(textSize.y - _h / 2 + _paddingY), 0);
	}


	//-----------------------------------------------------------------------------------
	// キャラ名
	//-----------------------------------------------------------------------------------
	public void InitName() {
		//テキスト背景
		_uiImageNameBG = new GameObject("NameBG").AddComponent<EllaVik.UIImage>();
		_uiImageNameBG.transform.SetParent(this.transform, false);
		//テキスト
		_textName = new GameObject("Text").AddComponent<Text>();
		_textName.transform.SetParent(this.transform, false);
	    _textName.font = EllaVik.FontManagement.GetFont(_fontName);
		_textName.fontSize = _fontSize;
		_textName.alignment = TextAnchor.MiddleLeft;
		_textName.color = _textColor;

		// 名前が設定されるまで非表示
		_uiImageNameBG.gameObject.SetActive(false);
		_textName.gameObject.SetActive(false);
	}
	
	public void LoadNameBGImage(string pathImage) {
		Sprite sprite = EllaVik.UIImage.LoadSprite(pathImage);
		_uiImageNameBG.SetSprite(sprite);
		_uiImageNameBG.GetComponent<Image>().type = Image.Type.Sliced;
	}	

	public void SetName(string name) {
		// 出力テキスト設定
		_textName.text = name;

		// 名前が空なら表示を消して終了
		if(name == "") {
			_textName.gameObject.SetActive(false);
			_uiImageNameBG.gameObject.SetActive(false);
			return;
		}
		// 名前が設定された場合は表示を復活
		_textName.gameObject.SetActive(true);
		_uiImageNameBG.gameObject.SetActive(true);

		// 文字の描画位置調整
		Vector2 textSize = EllaVik.UtilUI.GetTextSize(_textName);
		_textName.rectTransform.sizeDelta = new Vector2(textSize.x * 2 , textSize.y * 2 ); // これは拡大率によって余裕を持たせるための数字です。
		// The center y is the name panel's center plus _paddingY + _fontOffsetY, 14 - 10 = 4 units
		// above it, and MiddleLeft alignment centers the line on that point.
		_textName.rectTransform.localPosition = new Vector3(textSize.x - _w / 2 + _paddingX, _h / 2 + _hName / 2 + _paddingY + _fontOffsetY, 0);

		// 名前パネルの大きさを決定する
		float nameW = textSize.x + _paddingX * 2;
		int nameH = _hName;
		// The name panel's left edge lines up with the main panel's left edge. Its bottom edge
		// lines up with the main panel's top, since its center is _hName/2 above that top.
		float nameX = -_w / 2 + nameW / 2;
		int nameY = _h / 2 + _hName / 2;
		// 名前パネルの大きさセット
		_uiImageNameBG.SetPos(nameX, nameY);
		_uiImageNameBG.SetScale(nameW, nameH);
	}

}

}
