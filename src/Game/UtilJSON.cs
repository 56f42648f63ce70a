/*
 * Defines the data classes that mirror JSON resources loaded through UtilJSON.LoadResource, plus
 * the lookups that query them: stage auto-generation settings, story scripts, action effects,
 * attribute compatibility, map lands, units, world fields with their audio, and multilingual text.
 * Several types expose a static Load that reads a fixed resource path, and AppDataMap and
 * AppDataWorld fill extra fields after loading (land colors, field names and explanations).
 * AppDataWorld turns the field id selected in Holder.UserData.Global into stage resource paths,
 * falling back to the default and debug fields when data is missing. The static AppLang.Lang
 * decides which language AppLang.Get, UtilLang.Find and the language-suffixed story paths use.
 */
namespace Game
{
    using System;
    using System.Collections.Generic;
    using TalroTix;
    using UnityEngine;

    /// <summary>
    /// アプリデータのstage-auto-genデータのマップ
    /// </summary>
    [Serializable]
    public class AppDataStageAutoGenMap
    {
        public int[] W;
        public int[] H;
        public int Layer;
    }
    
    /// <summary>
    /// アプリデータのstage-auto-genデータの陸地
    /// </summary>
    [Serializable]
    public class AppDataStageAutoGenLand
    {
        public string Base;
        public List<AppDataStageAutoGenLandDataItem> Data;
    }
    
    /// <summary>
    /// アプリデータのstage-auto-genデータの陸地の個別データ
    /// </summary>
    [Serializable]
    public class AppDataStageAutoGenLandDataItem
    {
        /// <summary>
        /// Known values for entries of Shape; as static fields they are not read from or written to
        /// the JSON.
        /// </summary>
        [NonSerialized] public static string ShapeSquare = "square"; // 四角配置
        [NonSerialized] public static string ShapeRound = "round"; // 円形配置
        [NonSerialized] public static string ShapeSprinkle = "sprinkle"; // ばらつき配置
        [NonSerialized] public static string ShapeRandom = "random"; // ランダム配置
        [NonSerialized] public static string ShapeAround = "around"; // 外周配置
        [NonSerialized] public static string ShapeMaze = "maze"; // 迷路
        [NonSerialized] public static string ShapeFlockOfSheep = "flock_of_sheep"; // 群衆

        public int Layer;
        public string Land = "";
        public float[] X;
        public float[] Y;
        public float[] W;
        public float[] H;
        /// <summary>
        /// Starts as a one-element array holding ShapeSquare; ShapeSquare is a mutable static, so
        /// whatever it holds when an instance is constructed is what lands here.
        /// </summary>
        public string[] Shape = new[] { ShapeSquare };
        public float Exist;
    }
    
    /// <summary>
    /// アプリデータのstage-auto-genデータのユニット
    /// </summary>
    [Serializable]
    public class AppDataStageAutoGenUnit
    {
        public List<AppDataStageAutoGenUnitDataItem> Data;
    }
    
    /// <summary>
    /// アプリデータのstage-auto-genデータのユニットの個別データ
    /// </summary>
    [Serializable]
    public class AppDataStageAutoGenUnitDataItem
    {
        public float[] X;
        public float[] Y;
        public float Exist;
        public List<AppDataStageAutoGenUnitDataUnit> Unit;
    }
    
    /// <summary>
    /// アプリデータのstage-auto-genデータのユニットの個別データ
    /// </summary>
    [Serializable]
    public class AppDataStageAutoGenUnitDataUnit
    {
        public string UnitId;
        public float Exist;
        public int[] Num;
        public AppDataStageUnitItem StageUnitItem;
    }

    

    [Serializable]
    public class AppDataStory
    {
        /// <summary>
        /// Starts as an empty array, so an instance whose data sets no Data can still be iterated
        /// without a null check.
        /// </summary>
        public AppDataStoryItem[] Data = new AppDataStoryItem[] { };

        /// <summary>
        /// Last fallback for Load, taken from DebugManagement when the type initializes.
        /// </summary>
        static readonly string s_pathDebug = DebugManagement.AppDataStory.PathDebug;

        /// <summary>
        /// Tries three resources in order and returns the first that loads: the language-suffixed
        /// path, the bare path, then the debug story. With AppLang.Lang "En" and path
        /// "Json/Story/s1", it tries "Json/Story/s1_en", then "Json/Story/s1", then s_pathDebug;
        /// null comes back only if all three give null.
        /// </summary>
        public static AppDataStory Load(string path)
        {
            AppDataStory result = null;
            string langPath = UtilLang.GetPathWithLang(path);
            result = UtilJSON.LoadResource<AppDataStory>(langPath);
            if (result == null)
            {
                result = UtilJSON.LoadResource<AppDataStory>(path);
            }
            if (result == null)
            {
                result = UtilJSON.LoadResource<AppDataStory>(s_pathDebug);
            }
            return result;
        }
    }

    [Serializable]
    public class AppDataStoryItem
    {
        public string[] Comment;
        public string PathBG;
        public string[] Message;
        public string Name;
        public AppDataStoryChara[] Chara;
        public AppDataStoryBgm Bgm;
        public AppDataStorySe[] Se;
    }

    [Serializable]
    public class AppDataStoryChara
    {
        public string Path;
        public float X;
        public float Y;
        public float WRate = 1f; // 何もしない:1 反転:-1
        public float HRate = 1f; // 何もしない:1 反転:-1
    }

    [Serializable]
    public class AppDataStoryBgm
    {
        public string Path;
        public float OutSec = 0.5f;
        public float MidSec = 0.3f;
        public float InSec = 1.0f;
    }

    [Serializable]
    public class AppDataStorySe
    {
        public string Path;
        public float WaitSec;
        public float Volume = 1f;
    }

    [Serializable]
    public class AppDataActionEffect
    {
        static string s_path = "Json/War/app_data_action_effect";

        public AppDataActionEffectItem[] Action;

        /// <summary>
        /// Returns whatever LoadResource yields, with no post-processing.
        /// </summary>
        public static AppDataActionEffect Load()
        {
            return UtilJSON.LoadResource<AppDataActionEffect>(s_path);
        }
    }

    [Serializable]
    public class AppDataActionEffectItem
    {
        /// <summary>
        /// Static value sets for the string fields below: the Direction*, Move*, MoveSub* and
        /// Width* constants name the strings expected in Direction, Move, MoveSub and Width.
        /// </summary>
        [NonSerialized]
        public static readonly string DirectionLToR = "l_to_r"; // 左から右へ進むトレイル
        [NonSerialized]
        public static readonly string DirectionRToL = "r_to_l"; // 右から左へ進むトレイル
        [NonSerialized]
        public static readonly string DirectionUp = "up"; // 下から上へ進むトレイル
        [NonSerialized]
        public static readonly string DirectionDown = "down"; // 上から下へ進むトレイル
        [NonSerialized]
        public static readonly string MoveStraight = "straight"; // 軌道に沿って移動する。Directionで視認できる
        [NonSerialized]
        public static readonly string MoveRotate = "rotate"; // 動かない。Directionで視認できる
        [NonSerialized]
        public static readonly string MoveTwinkle = "twinkle"; // 点滅する。Directionで視認できる
        [NonSerialized]
        public static readonly string MoveSubClockwise = "clockwise"; // 時計回りに回る
        [NonSerialized]
        public static readonly string MoveSubReverse = "reverse"; // 逆回りに回る
        [NonSerialized]
        public static readonly string WidthNormal = "normal";
        [NonSerialized]
        public static readonly string WidthWide = "wide";
        [NonSerialized]
        public static readonly string WidthNarrow = "narrow";

        public string Id;
        public string Fnm;
        public string Direction;
        public float ItemNum; // アイテム選択肢表示の必要個数 randomのときに使う
        public string Move;
        public string MoveSub;
        public string Width; // normal, wide, narrow
    }

    [Serializable]
    public class AppDataCompatibilityAttribute
    {
        static string s_path = "Json/War/app_data_compatibility_attribute";

        public AppDataCompatibilityAttributeItem[] Compatibility;

        public static AppDataCompatibilityAttribute Load()
        {
            return UtilJSON.LoadResource<AppDataCompatibilityAttribute>(s_path);
        }

        /// <summary>
        /// Linear scan for the first row whose Attack and Defense both equal the arguments,
        /// compared case-sensitively; with no match the rate stays 1. With rows (fire, water, 0.5)
        /// and (water, fire, 2), GetAttackRate("fire", "water") gives 0.5 and ("fire", "fire")
        /// gives 1. Order matters, so each direction needs its own row, and a duplicated pair
        /// resolves to the earlier row. Compatibility must be non-null for the foreach.
        /// </summary>
        public float GetAttackRate(string attackAttri, string defenseAttri)
        {
            float result = 1f;
            foreach (AppDataCompatibilityAttributeItem a in Compatibility)
            {
                if (a.Attack == attackAttri && a.Defense == defenseAttri)
                {
                    result = a.AttackRate;
                    break;
                }
            }
            return result;
        }
    }

    [Serializable]
    public class AppDataCompatibilityAttributeItem
    {
        public string Attack;
        public string Defense;
        public float AttackRate;
    }

    [Serializable]
    public class AppDataMap
    {
        static string s_path = "Json/War/app_data_map";

        public AppDataMapIgnore Ignore;
        public int Blank;
        public AppDataMapConnect[] Connect;
        public AppDataMapLand[] Land;

        /// <summary>
        /// After loading, converts each land's 0–255 R, G and B into the 0–1 components of its
        /// Color with alpha 1, because Color is NonSerialized and never comes from the JSON. R=255,
        /// G=128, B=0 becomes about (1, 0.502, 0, 1). Values are not clamped, and both the resource
        /// and its Land array must exist.
        /// </summary>
        public static AppDataMap Load()
        {
            AppDataMap result = UtilJSON.LoadResource<AppDataMap>(s_path);

            foreach (AppDataMapLand land in result.Land)
            {
                // Dividing by the float 255f keeps the fraction; integer division by 255 would
                // yield only 0 or 1.
                float r = land.R / 255f;
                float g = land.G / 255f;
                float b = land.B / 255f;
                land.Color = new Color(r, g, b, 1);
            }

            return result;
        }

        /// <summary>
        /// Returns the first land whose N equals n, or null when none does.
        /// </summary>
        public AppDataMapLand GetLand(int n)
        {
            foreach (AppDataMapLand l in Land)
            {
                if (l.N == n)
                {
                    return l;
                }
            }
            return null;
        }

        /// <summary>
        /// Builds N to value for the public field named key on each land, found by reflection with
        /// an exact, case-sensitive name. The unboxing cast needs an int field (N, Walk, Fly, Away,
        /// ActionNear, ActionFar, Range, R, G or B): a float field throws InvalidCastException, and
        /// an unknown name leaves GetField null, so GetValue throws. Two lands sharing an N make
        /// Dictionary.Add throw. Key "Walk" with lands {N=1, Walk=2} and {N=3, Walk=0} gives {1:2,
        /// 3:0}.
        /// </summary>
        public Dictionary<int, int> GetLandDicInt(string key)
        {
            Dictionary<int, int> result = new Dictionary<int, int>();
            foreach (AppDataMapLand l in Land)
            {
                int v = (int)l.GetType().GetField(key).GetValue(l);
                result.Add(l.N, v);
            }
            return result;
        }

        /// <summary>
        /// Same reflection lookup as GetLandDicInt but for float fields, so key must be Defense,
        /// Power or Heal; other names and duplicate N throw the same way.
        /// </summary>
        public Dictionary<int, float> GetLandDicFloat(string key)
        {
            Dictionary<int, float> result = new Dictionary<int, float>();
            foreach (AppDataMapLand l in Land)
            {
                float v = (float)l.GetType().GetField(key).GetValue(l);
                result.Add(l.N, v);
            }
            return result;
        }

        /// <summary>
        /// Returns N of the first land whose Name matches exactly, or -1 when none does.
        /// </summary>
        public int GetLandNByName(string name)
        {
            int result = -1;
            foreach (AppDataMapLand l in Land)
            {
                if (l.Name == name)
                {
                    result = l.N;
                    break;
                }
            }
            return result;
        }
    }

    [Serializable]
    public class AppDataMapIgnore
    {
        public int Start;
        public int End;
    }

    [Serializable]
    public class AppDataMapLand
    {
        public int N;
        public string Name;
        public int Walk;
        public int Fly;
        public int Away;
        public int ActionNear;
        public int ActionFar;
        public float Defense;
        public float Power;
        public int Range;
        public float Heal;
        public int R;
        public int G;
        public int B;
        /// <summary>
        /// Not part of the JSON; AppDataMap.Load fills it from R, G and B, and until then it holds
        /// the default Color value.
        /// </summary>
        [NonSerialized]
        public Color Color;
    }

    [Serializable]
    public class AppDataMapConnect
    {
        public int[] Pair;
    }

    [Serializable]
    public class AppDataUnit
    {
        static string s_path = "Json/War/app_data_unit";

        public AppDataUnitItem[] Data;

        public static AppDataUnit Load()
        {
            return UtilJSON.LoadResource<AppDataUnit>(s_path);
        }

        /// <summary>
        /// Linear search for the first item whose Id equals unitId; returns null when none does,
        /// and Data must be non-null.
        /// </summary>
        public AppDataUnitItem GetItem(string unitId)
        {
            for (int i = 0; i < Data.Length; ++i)
            {
                var item = Data[i];
                if (item.Id == unitId)
                {
                    return item;
                }
            }
            return null;
        }
    }

    [Serializable]
    public class AppDataUnitItem
    {
        /// <summary>
        /// Known values for Group and MoveType; static, so they are not part of the JSON.
        /// </summary>
        [NonSerialized]
        public static readonly string GroupUser = "user"; // プレイヤー
        [NonSerialized]
        public static readonly string GroupCom = "com"; // CPU コンピューター
        [NonSerialized]
        public static readonly string MoveTypeWalk = "walk"; // 陸生
        [NonSerialized]
        public static readonly string MoveTypeFly = "fly"; // 飛翔

        public string Id;
        public string Group;
        public string Attribute;
        public bool IsStatic;
        public AppLang Name;
        public int Move;
        public string MoveType;
        public int Hp;
        public int HpMax;
        public int Defense;
        public int DefenseMax;
        public int ExpBase;
        public int ExpStep;
        public int LevelMax;
        public AppDataUnitAction[] Action;
    }

    [Serializable]
    public class AppDataUnitAction
    {
        /// <summary>
        /// Known values for Type, Type2 and RangeType; static, so they are not part of the JSON.
        /// </summary>
        [NonSerialized]
        public static readonly string TypeAttack = "attack"; // こうげき
        [NonSerialized]
        public static readonly string TypeHeal = "heal"; // かいふく
        [NonSerialized]
        public static readonly string TypeEffect = "effect"; // かんそう。歓送
        [NonSerialized]
        public static readonly string Type2Defense = "defense"; // ぼうぎょ
        [NonSerialized]
        public static readonly string Type2Range = "range"; // らんぎょ
        [NonSerialized]
        public static readonly string Type2Move = "move"; // じぶんいどう
        [NonSerialized]
        public static readonly string RangeTypeNear = "near"; // No.00=fromDir:-1, No.01=fromDir:1, No.02=fromDir:npcDir:-1(真逆)
        [NonSerialized]
        public static readonly string RangeTypeFar = "far"; // No.00=fromDir:-1, No.01=fromDir:1, No.02=fromDir:npcDir:-1(真逆), No.03=fromDir:2, No.04=fromDir:-2

        public int Level;
        public AppLang Name;
        public string Type;
        public string Type2;
        public int Power;
        public float Penetrate;
        public string RangeType;
        public int Range;
        public int Area;
        public string Id;

        /// <summary>
        /// Action構造体の複製
        /// </summary>
        /// <returns></returns>
        public AppDataUnitAction Clone()
        {
            // MemberwiseClone makes a shallow copy: numbers and string references are copied, but
            // Name still points at the same AppLang object, so editing clone.Name.Ja also changes
            // the original's text.
            return (AppDataUnitAction)MemberwiseClone();
        }
    }

    [Serializable]
    public class AppDataWorld
    {
        [NonSerialized]
        static string s_pathMain = "Json/World/app_data_world";
        static string s_pathLang = "Json/World/app_data_world_lang";
        /// <summary>
        /// Prefix that GetEnablePath puts before every stage path; the result is a path under
        /// Resources.
        /// </summary>
        private static readonly string s_dir = "Json/Stage/";
        /// <summary>
        /// Initialized from DebugManagement; when true, GetPath ignores the requested field and
        /// uses the debug field. It is false unless both the literal there and enableDebug are set
        /// to true.
        /// </summary>
        private bool _useDebugField = DebugManagement.AppDataWorld.UseDebugField;
        
        /// <summary>
        /// Ids of the fallback fields: GetPath and GetEnablePath fall back to them, and
        /// GetVisibleFieldList hides them. A field with Id "debug" must exist for the final
        /// fallback to resolve.
        /// </summary>
        public static readonly string DebugFieldId = "debug";
        public static readonly string DefaultFieldId = "default";

        public AppDataWorldConnection[] Connection;
        public AppDataWorldField[] Field;
        public AppDataWorldAudio Audio;
        
        /// <summary>
        /// アプリケーションデータ(世界観データ)のロード
        /// </summary>
        /// <returns></returns>
        public static AppDataWorld Load()
        {
            // Both resources must load, as the loop below uses result.Field and lang directly; for
            // a field with Id "forest" it reads the entries "forest__Name" and "forest__Explain".
            AppDataWorld result = UtilJSON.LoadResource<AppDataWorld>(s_pathMain);
            AppLangSet lang = UtilJSON.LoadResource<AppLangSet>(s_pathLang);

            // Every field needs both "<Id>__Name" and "<Id>__Explain" entries in the world
            // language file. If either is missing, the error is logged and that text stays null.
            for (int i = 0; i < result.Field.Length; ++i)
            {
                AppDataWorldField f = result.Field[i];
                AppLangSetItem name = lang.Find(f.Id + "__Name");
                AppLangSetItem explain = lang.Find(f.Id + "__Explain");

                if (name == null || explain == null)
                {
                    Debug.LogError("AppDataStageAutoGen.Unit" + "~" + "UnitId: " + f.Id + " の言語データがありません");
                }

                f.Name = name?.Text;
                f.Explain = explain?.Text;
            }

            return result;
        }

        /// <summary>
        /// データパスの取得
        /// </summary>
        /// <returns></returns>
        public string GetPath(string fieldId, string nameOfKey)
        {
            // Uses the debug field when fieldId matches no field or _useDebugField is set, then
            // reads the AppDataWorldPath field named nameOfKey by reflection and prefixes Base.
            // With the class defaults, key "Map" yields "debug/" + "map" = "debug/map". nameOfKey
            // must be an exact field name (Base, Map, Unit, Event, StoryBefore, StoryWin,
            // StoryLose, AutoGen), or GetField returns null and GetValue throws; a missing debug
            // field also leaves worldField null here.
            AppDataWorldField worldField = FindFieldFromId(fieldId);
            if (worldField == null || _useDebugField)
            {
                worldField = FindFieldFromId(DebugFieldId);
            }

            string root = worldField.Path.Base;
            var keyValue = worldField.Path.GetType().GetField(nameOfKey);
            string path = (string)keyValue.GetValue(worldField.Path);
            return root + path;
        }

        /// <summary>
        /// Each check loads the current candidate as a TextAsset under Resources before moving on
        /// to the default field and then the debug field; the debug path is returned without a
        /// further check. Field "f1" with Base "f1/" and key "Map" first tries "Json/Stage/f1/map".
        /// If the first candidate exists, the second check loads it again and keeps it.
        /// </summary>
        public string GetEnablePath(string fieldId, string nameOfKey)
        {
            // 有効なパスの取得を試みる
            string path = s_dir + GetPath(fieldId, nameOfKey);

            // どうしてもなかったらdefaultを返す
            if (Resources.Load<TextAsset>(path) == null)
            {
                path = s_dir + GetPath(AppDataWorld.DefaultFieldId, nameOfKey);
            }

            // どうしてもなかったらdebugを返す
            if (Resources.Load<TextAsset>(path) == null)
            {
                path = s_dir + GetPath(AppDataWorld.DebugFieldId, nameOfKey);
            }

            return path;
        }

        /// <summary>
        /// マップパスの取得
        /// </summary>
        /// <returns></returns>
        public string GetSelFieldMapPath()
        {
            // Reads the selection on every call, so a changed SelFieldId takes effect immediately;
            // the key literal must match an AppDataWorldPath field name, and the other
            // GetSelField*Path methods follow the same pattern.
            string fieldId = Holder.UserData.Global.SelFieldId;
            return GetEnablePath(fieldId, "Map");
        }

        /// <summary>
        /// ユニットパスの取得
        /// </summary>
        /// <returns></returns>
        public string GetSelFieldUnitPath()
        {
            string fieldId = Holder.UserData.Global.SelFieldId;
            return GetEnablePath(fieldId, "Unit");
        }

        /// <summary>
        /// イベントパスの取得
        /// </summary>
        /// <returns></returns>
        public string GetSelFieldEventPath()
        {
            string fieldId = Holder.UserData.Global.SelFieldId;
            return GetEnablePath(fieldId, "Event");
        }

        /// <summary>
        /// ストーリー前段のパスを取得
        /// </summary>
        /// <returns></returns>
        public string GetSelFieldStoryBeforePath()
        {
            string fieldId = Holder.UserData.Global.SelFieldId;
            return GetEnablePath(fieldId, "StoryBefore");
        }

        /// <summary>
        /// ストーリー後段(勝ち)のパスを取得
        /// </summary>
        /// <returns></returns>
        public string GetSelFieldStoryWinPath()
        {
            string fieldId = Holder.UserData.Global.SelFieldId;
            return GetEnablePath(fieldId, "StoryWin");
        }

        /// <summary>
        /// ストーリー後段(負け)のパスを取得
        /// </summary>
        /// <returns></returns>
        public string GetSelFieldStoryLosePath()
        {
            string fieldId = Holder.UserData.Global.SelFieldId;
            return GetEnablePath(fieldId, "StoryLose");
        }

        /// <summary>
        /// マップ戦争モード自動生成用データのパスを取得
        /// </summary>
        /// <returns></returns>
        public string GetSelFieldAutoGenPath()
        {
            string fieldId = Holder.UserData.Global.SelFieldId;
            return GetEnablePath(fieldId, "AutoGen");
        }

        /// <summary>
        /// タイトルBGMのパスを取得
        /// </summary>
        /// <returns></returns>
        public string GetPathBgmTitle()
        {
            // Title and World BGM come only from the global Audio settings; unlike the war and
            // story getters below, no per-field override is applied.
            return Audio.Bgm.Title;
        }

        /// <summary>
        /// ワールドBGMのパスを取得
        /// </summary>
        /// <returns></returns>
        public string GetPathBgmWorld()
        {
            return Audio.Bgm.World;
        }

        /// <summary>
        /// 戦争BGMのパスを取得
        /// </summary>
        /// <returns></returns>
        public string GetPathBgmWar()
        {
            // Starts from the global track and replaces it with the selected field's Bgm.War when
            // that is neither null nor empty: global "bgm_war" with field value "" stays
            // "bgm_war", with "bgm_boss" it becomes "bgm_boss". The selected id must match a field
            // whose Bgm is set, or the chained access throws.
            string bgm = Audio.Bgm.War;
            string selId = Holder.UserData.Global.SelFieldId;
            string tBgm = FindFieldFromId(selId).Bgm.War;
            if (tBgm != null && tBgm != "")
            {
                bgm = tBgm;
            }
            return bgm;
        }

        /// <summary>
        /// 戦争前ストーリーBGMのパスを取得
        /// </summary>
        /// <returns></returns>
        public string GetPathBgmStoryBefore()
        {
            // Same override rule as GetPathBgmWar, applied to StoryBefore; the two story getters
            // below repeat it for StoryWin and StoryLose.
            string bgm = Audio.Bgm.StoryBefore;
            string selId = Holder.UserData.Global.SelFieldId;
            string tBgm = FindFieldFromId(selId).Bgm.StoryBefore;
            if (tBgm != null && tBgm != "")
            {
                bgm = tBgm;
            }
            return bgm;
        }

        /// <summary>
        /// ストーリーBGM(戦争勝利)のパスを取得
        /// </summary>
        /// <returns></returns>
        public string GetPathBgmStoryWin()
        {
            string bgm = Audio.Bgm.StoryWin;
            string selId = Holder.UserData.Global.SelFieldId;
            string tBgm = FindFieldFromId(selId).Bgm.StoryWin;
            if (tBgm != null && tBgm != "")
            {
                bgm = tBgm;
            }
            return bgm;
        }

        /// <summary>
        /// ストーリーBGM(戦争敗北)のパスを取得
        /// </summary>
        /// <returns></returns>
        public string GetPathBgmStoryLose()
        {
            string bgm = Audio.Bgm.StoryLose;
            string selId = Holder.UserData.Global.SelFieldId;
            string tBgm = FindFieldFromId(selId).Bgm.StoryLose;
            if (tBgm != null && tBgm != "")
            {
                bgm = tBgm;
            }
            return bgm;
        }

        /// <summary>
        /// フィールドの取得
        /// </summary>
        /// <returns></returns>
        public List<AppDataWorldField> GetVisibleFieldList()
        {
            // Returns a new list in the order of Field, omitting only the debug and default
            // fields; changing the list does not change Field.
            List<AppDataWorldField> fieldList = new List<AppDataWorldField>();
            foreach (AppDataWorldField field in Field)
            {
                // UIに表示されないフィールド
                if (field.Id == DebugFieldId || field.Id == DefaultFieldId)
                {
                    continue;
                }
                fieldList.Add(field);
            }
            return fieldList;
        }

        /// <summary>
        /// 選択されている世界観を取得
        /// </summary>
        /// <returns></returns>
        public AppDataWorldField GetSelField()
        {
            // Returns null when the selected id matches no field.
            string selId = Holder.UserData.Global.SelFieldId;
            return FindFieldFromId(selId);
        }

        /// <summary>
        /// フィールドを探す
        /// </summary>
        /// <returns></returns>
        public AppDataWorldField FindFieldFromId(string fieldId)
        {
            // Linear search returning the first field whose Id equals fieldId exactly, or null
            // when none does; with duplicate ids the earlier entry wins.
            AppDataWorldField wantField = null;
            foreach (AppDataWorldField field in Field)
            {
                if (field.Id != fieldId)
                {
                    continue;
                }
                wantField = field;
                break;
            }
            return wantField;
        }
    }

    [Serializable]
    public class AppDataWorldConnection
    {
        public string[] Pos;
    }

    [Serializable]
    public class AppDataWorldField
    {
        public string Id;
        public float[] Pos;
        public int Player;
        public AppLang Name;
        public AppLang Explain;
        public AppDataWorldPath Path;
        public AppDataWorldAudioBgm Bgm;
        public string[] JoinUnit;
        public string[] NeedField;
        public bool WinToTitle;
        public bool AutoGen;
        public bool CanPlayTrial;
    }

    [Serializable]
    public class AppDataWorldPath
    {
        /// <summary>
        /// Initial values; GetPath concatenates Base with one of the other entries, so Base needs
        /// its trailing slash: "debug/" + "map" gives "debug/map".
        /// </summary>
        public string Base = "debug/";
        public string Map = "map";
        public string Unit = "unit";
        public string Event = "event";
        public string StoryBefore = "story_before";
        public string StoryWin = "story_win";
        public string StoryLose = "story_lose";
        public string AutoGen = "auto_gen";
    }

    [Serializable]
    public class AppDataWorldAudio
    {
        public AppDataWorldAudioBgm Bgm;
        public AppDataWorldAudioSe Se;
    }

    [Serializable]
    public class AppDataWorldAudioBgm
    {
        /// <summary>
        /// Shared by the global Audio.Bgm and each field's Bgm; the getters in AppDataWorld read
        /// only War and the three Story entries from a field's Bgm, and Title and World only from
        /// the global one.
        /// </summary>
        public string Title;
        public string World;
        public string StoryBefore;
        public string StoryWin; // 戦争勝利後のストーリーBGM
        public string StoryLose;
        public string War;
    }

    [Serializable]
    public class AppDataWorldAudioSe
    {
        public string Action;
        public string Damage;
        public string Heal;
    }

    [Serializable]
    public class AppLang
    {
        [NonSerialized] public static string LangJa = "Ja";
        [NonSerialized] public static string LangEn = "En";
        /// <summary>
        /// Process-wide and not readonly, so changing it switches the language for every later
        /// AppLang.Get, UtilLang.Find and GetPathWithLang call; it starts as English.
        /// </summary>
        [NonSerialized] public static string Lang = LangEn;

        /// <summary>
        /// Parallel lists: the display label at an index pairs with the language id at the same
        /// index in LangArrId.
        /// </summary>
        [NonSerialized]
        public static List<string> LangArrView = new List<string>()
        {
            "日本語",
            "English",
        };

        [NonSerialized]
        public static List<string> LangArrId = new List<string>()
        {
            LangJa,
            LangEn,
        };

        /// <summary>
        /// Start as empty strings, so Get yields "" rather than null for a language given no text.
        /// </summary>
        public string Ja = "";
        public string En = "";

        /// <summary>
        /// Picks the text by exact, case-sensitive comparison with Lang: "Ja" returns Ja, "En"
        /// returns En, and any other value, such as "en", falls back to Ja.
        /// </summary>
        public string Get()
        {
            if (Lang == LangJa)
            {
                return Ja;
            }

            if (Lang == LangEn)
            {
                return En;
            }

            return Ja;
        }
    }
    
    
    
    /// <summary>
    /// 言語のキー文字列
    /// 多言語化するとき参照元がおかしくなったりしないように一括管理
    /// </summary>
    public class AppLangKey
    {
        /// <summary>
        /// Each value equals its own member name; the fields are static but not readonly, so an
        /// assignment would change the key everywhere it is read.
        /// </summary>
        public static string DialogItemBack = "DialogItemBack";
        public static string DialogItemClose = "DialogItemClose";
        public static string DialogItemYes = "DialogItemYes";
        public static string DialogItemNo = "DialogItemNo";
        public static string World_Title_Main = "World_Title_Main";
        public static string World_Title_Sub = "World_Title_Sub";
        public static string World_DialogField_DialogItemStart = "World_DialogField_DialogItemStart";
        public static string World_DialogField_DialogTitle = "World_DialogField_DialogTitle";
        public static string World_DialogTrial_DialogTitle = "World_DialogTrial_DialogTitle";
        public static string War_ProcOneUnitEnd_EndWinAllUnit = "War_ProcOneUnitEnd_EndWinAllUnit";
        public static string War_ProcOneUnitEnd_EndWinAllLeader = "War_ProcOneUnitEnd_EndWinAllLeader";
        public static string War_ProcOneUnitEnd_EndLoseAllUnit = "War_ProcOneUnitEnd_EndLoseAllUnit";
        public static string War_ProcOneUnitEnd_EndLoseOneLeader = "War_ProcOneUnitEnd_EndLoseOneLeader";
        public static string War_ProcUserMapUnit_ToastExecFirst = "War_ProcUserMapUnit_ToastExecFirst";
        public static string War_ProcUserListAct_DialogTitle = "War_ProcUserListAct_DialogTitle";
        public static string War_ProcUserListAct_DialogItemDefense = "War_ProcUserListAct_DialogItemDefense";
        public static string War_ProcUserListAct_DialogResultDefense = "War_ProcUserListAct_DialogResultDefense";
        public static string War_ProcUserMapAct_ToastCanNotSelect = "War_ProcUserMapAct_ToastCanNotSelect";
        public static string War_DialogLevelUp_DialogTitle = "War_DialogLevelUp_DialogTitle";
        public static string Menu_DialogTitle = "Menu_DialogTitle";
        public static string Menu_DialogItemFinishPlayer = "Menu_DialogItemFinishPlayer";
        public static string Menu_DialogTitleFinishPlayer = "Menu_DialogTitleFinishPlayer";
        public static string Menu_DialogItemMoveTitle = "Menu_DialogItemMoveTitle";
        public static string Menu_DialogItemMoveWorld = "Menu_DialogItemMoveWorld";
        public static string Menu_DialogItemSwitchFullScreen = "Menu_DialogItemSwitchFullScreen";
        public static string Menu_DialogItemChangeLang = "Menu_DialogItemChangeLang";
        public static string Menu_DialogItemData = "Menu_DialogItemData";
        public static string Menu_DialogItemOther = "Menu_DialogItemOther";
        public static string Menu_DialogTitleData = "Menu_DialogTitleData";
        public static string Menu_DialogItemExportData = "Menu_DialogItemExportData";
        public static string Menu_DialogItemImportData = "Menu_DialogItemImportData";
        public static string Menu_DialogItemOpenDataDir = "Menu_DialogItemOpenDataDir";
        public static string ImportDataWarn = "ImportDataWarn"; // ID名を間違える
        public static string ImportDataFail = "ImportDataFail"; // zipファイルがおかしかった
        public static string ImportDataSuccess = "ImportDataSuccess";
        public static string Menu_DialogTitleOther = "Menu_DialogTitleOther";
        public static string Menu_DialogItemOpenHelp = "Menu_DialogItemOpenHelp";
        public static string Menu_DialogItemEnemyMove = "Menu_DialogItemEnemyMove";
        public static string Menu_ChangeEnemyMoveList = "Menu_ChangeEnemyMoveList";
        public static string Menu_DialogItemDebugWarWin = "Menu_DialogItemDebugWarWin";
        public static string Menu_DialogItemDebugWarLose = "Menu_DialogItemDebugWarLose";
        public static string Menu_DialogMoveTitle_DialogTitle = "Menu_DialogMoveTitle_DialogTitle";
        public static string Menu_DialogMoveWorld_DialogTitle = "Menu_DialogMoveWorld_DialogTitle";
        public static string Trial_ButtonLabel = "Trial_ButtonLabel";
        public static string Trial_DialogTitle = "Trial_DialogTitle";
    }

    [Serializable]
    public class AppLangSet
    {
        public AppLangSetItem[] Data;

        /// <summary>
        /// Linear search for the first item whose Id equals id exactly; returns null when none
        /// does, and Data must be non-null.
        /// </summary>
        public AppLangSetItem Find(string id)
        {
            for (int i = 0; i < Data.Length; ++i)
            {
                if(Data[i].Id == id)
                {
                    return Data[i];
                }
            }
            return null;
        }
    }

    [Serializable]
    public class AppLangSetItem
    {
        public string Id;
        public AppLang Text;
    }
    
    /// <summary>
    /// 多言語化の読み込み、API
    /// </summary>
    public class UtilLang
    {
        private static readonly string s_path = "Json/Common/lang";
        public static AppLangSet Lang;

        /// <summary>
        /// The static constructor runs once, before the first use of any UtilLang member, so Lang
        /// is loaded before Find first runs; Load can be called again later to replace the set.
        /// </summary>
        static UtilLang()
        {
            Load();
        }

        /// <summary>
        /// 多言語化データの読み込み
        /// </summary>
        public static void Load()
        {
            Lang = UtilJSON.LoadResource<AppLangSet>(s_path);
        }
        
        /// <summary>
        /// 選択されている言語に合わせた文字列を取得
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public static string Find(string id)
        {
            // Chains lookup and language choice: the current AppLang.Lang decides which text comes
            // back, and an id absent from the set makes Lang.Find return null, so reading Text
            // throws NullReferenceException.
            return Lang.Find(id).Text.Get();
        }
        
        /// <summary>
        /// 言語定義の置き換え
        /// </summary>
        /// <param name="text"></param>
        /// <param name="key"></param>
        /// <param name="rep"></param>
        /// <returns></returns>
        public static string Replace(string text, string key, string rep)
        {
            // Replaces every "${key}" placeholder: text "Lv ${level}", key "level", rep "5" gives
            // "Lv 5"; text without the placeholder comes back unchanged.
            return text.Replace("${" + key + "}", rep);
        }
        
        /// <summary>
        /// 読み込みファイルをjaかenにする
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static string GetPathWithLang(string path)
        {
            // Appends an underscore and the lowercased current language, so with Lang "En" the
            // suffix is "_en".
            string lang = "_" + AppLang.Lang.ToLower();
            return path + lang;
        }
    }
}
