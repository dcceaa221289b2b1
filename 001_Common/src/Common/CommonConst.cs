/*
 * Shared constants and lookup tables for a Unity game: layer and tag names, PlayerPrefs keys,
 * master-data file names, scene names, asset-bundle and BGM names, cache paths, colours, tutorial
 * and gacha enums, and reference screen sizes. Some enums are positions in the tables beside them:
 * MASTER_RES_LIST indexes MASTER_RES_DATA and SCENE_NAMES keys SCENE_MST, so reordering a table
 * silently changes what those enums select. The static dictionaries, arrays and non-const ints are
 * one mutable copy shared by the whole app. The static fields are set up once, in declaration
 * order, when the type is first used.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

namespace Common
{
    /// <summary>
    /// 共通定数
    /// </summary>
    public struct CommonConst
    {
        /// <summary>
        /// アプリケーションバージョンキー
        /// </summary>
        public const string KEY_APP_VER = "app_ver";

        public static string STORE_URL
        {
            get
            {
                // Application.bundleIdentifier is Unity's package or bundle id, so the link points
                // at whichever build is running.
                string id = Application.bundleIdentifier;
                return "market://details?id=" + id;
            }
        }

        //レイヤー名
        public const string OYAJI_LAYER = "OyajiLayer";
        /// <summary>
        /// Unity looks layers up by exact name, so each string must match a layer defined in the
        /// project settings, including spellings such as CorsorLayer.
        /// </summary>
        public const string NET_LAYER = "NetLayer";
        public const string PARTICLE_LAYER = "ParticleLayer";
        public const string MOB_LAYER = "MobLayer";
        public const string OBJECT_LAYER = "ObjectLayer";
        public const string CORSOR_LAYER = "CorsorLayer";
        public const string VIEW_LAYER = "ViewLayer";
        public const string SKILL_LAYER = "SkillLayer";
        public const string AFFECT_SKILL_LAYER = "AffectSkillLayer";

        //タグ
        public const string OYAJI_TAG = "Oyaji";
        /// <summary>
        /// Tags are also matched by exact name and must exist in the project's tag list.
        /// </summary>
        public const string ITEM_TAG = "Item";

        //PlayerPrefsの鍵
        public const string PREFSKEY_UUID = "uuid";
        /// <summary>
        /// PlayerPrefs returns its default for an unknown key, so renaming any of these keys makes
        /// earlier saved values look absent rather than raising an error.
        /// </summary>
        public const string PREFSKEY_NEXT_SCENE = "next_scene";
        public const string PREFSKEY_USER_ID = "user_id";
        public const string PREFSKEY_TOKEN = "token";
        public const string PREFSKEY_ALLEVAN_ID = "allevan_id";
        public const string PREFSKEY_USER_GIRLY = "user_girly";
        public const string PREFSKEY_USER_TUTORIAL = "user_tutorial";
        public const string PREFSKEY_USER_TUTORIAL_CHECK = "user_tutorial_check";
        public const string PREFSKEY_USER_ITEM_TUTORIAL = "user_item_tutorial";
        public const string PREFSKEY_PUZZLE_TUTORIAL = "puzzle_tutorial";

        //ローカル通知ID
        public const int LOCAL_NOTIFICATION_STAMINA_FULL = 0;
        public const int LOCAL_NOTIFICATION_FIRST_WEEK = 1;
        public const int LOCAL_NOTIFICATION_SECOND_WEEK = 2;
        public const int LOCAL_NOTIFICATION_THIRD_WEEK = 3;

        //Androidカレンダー
        public const int ANDROID_CALENDAR_SECOND = 0;
        public const int ANDROID_CALENDAR_MINUTE = 1;
        public const int ANDROID_CALENDAR_HOUR = 2;
        public const int ANDROID_CALENDAR_DAY_OF_MONTH = 3;

        //MstType(WHのものとは別物)
        public enum MasterCategory
        {
            /// <summary>
            /// ゴールド
            /// </summary>
            GOLD = 0,
            /// <summary>
            /// おやじガール
            /// </summary>
            GIRLY = 1,
            /// <summary>
            /// アイテム
            /// </summary>
            ITEM = 2,
            /// <summary>
            /// 進化素材
            /// </summary>
            EVOLVE = 3,
            /// <summary>
            /// 配置オブジェクト
            /// </summary>
            INTERIOR = 4,
            /// <summary>
            /// 捕獲網(アバター)
            /// </summary>
            NET = 5,
            /// <summary>
            /// Values stop at 9, then jump to 20–22 and 30, so nothing here is meant to be read as
            /// a dense index.
            /// </summary>
            DEGREE = 6,
            /// <summary>
            /// メッセージ
            /// </summary>
            MESSAGE = 7,
            /// <summary>
            /// おやじリンク
            /// </summary>
            LINK = 8,
            /// <summary>
            /// おやじ受付嬢
            /// </summary>
            RECEPTION = 9,
            /// <summary>
            /// パズルアイテム
            /// </summary>
            PUZZLE_ITEM = 20,
            /// <summary>
            /// パズルチケット
            /// </summary>
            PUZZLE_TICKET = 21,
            /// <summary>
            /// パズル玉
            /// </summary>
            PUZZLE_ORB = 22,
            /// <summary>
            /// おやじ
            /// </summary>
            OYAJI = 30,
            // Other names of the same categories (evolve_master, net_master, oyaji_master rows).
            CAPSULE = EVOLVE,
            /// <summary>
            /// Because the aliases share values, Enum.ToString or Enum.GetName on 3, 5 or 30 may
            /// return either name; compare values, not names.
            /// </summary>
            NET_VALUTE = NET,
            OYAJI_ITEM = OYAJI
        }

        //レアリティ
        public const int TOP_RARITY = 3;

        /// <summary>
        /// 初期スタミナ
        /// </summary>
        public static int STAMINA_NUM = 7;

        /// <summary>
        /// 初期ゴールド
        /// </summary>
        public static int GOLD_NUM = 5000;

        /// <summary>
        /// readonly only stops the array reference being replaced; its elements can still be
        /// assigned. The 18 names are at indices 0–17, and MASTER_RES_LIST relies on those
        /// positions.
        /// </summary>
        public static readonly string[] MASTER_RES_DATA = new string[] {"new_map_master", "growth_master","item_master"
            ,"mission_master", "mob_master", "object_master","oyaji_master", "position_master", "shop_master", "smallmap_master","girly_shop_master","gold_master","special_item_master","stamina_master","type_master","net_master","evolve_master","EventMissionMaster"};

        /// <summary>
        /// MASTER_RES_DATAの添字
        /// </summary>
        public enum MASTER_RES_LIST
        {
            /// <summary>
            /// Traced against MASTER_RES_DATA: 0 is "new_map_master", 1 is "growth_master", 3 is
            /// "mission_master", 6 is "oyaji_master" and 17 is "EventMissionMaster" (the last
            /// entry).
            /// </summary>
            MAP_DATA = 0,
            USER_DATA = 1,
            MISSION_DATA = 3,
            OYAJI_DATA = 6,
            EVENT_MISSION_DATA = 17
        }

        //エラーメッセージ
        public static Dictionary<int, string> ERROR_MSG = new Dictionary<int, string>()
        {
            {100, "サーバーエラーが発生しました。"},
            {200, "通信エラーです。"},
            {300, "タイムアウトです。"},
            {400, "購入できませんでした。"},
            {500, "ツイッターがインストール\nされていません。"},
            {600, "部屋に名前をつけてください。"},
            {700, "引き継ぎコードが誤っています。\n再度ご確認ください。"},
            {800, "通信エラーが発生しました。\n電波状況の良いところで再度お繋ぎください。"}
        };

        //SNSメッセージ
        public const string SNS_MSG = "おやじにハマり中✩\nMyおやじマンションを公開！\n\n";
        public const string LINE_MSG = "おやじにハマり中✩\nおやじGirly(狩)+でおやじ集めしない？\n\n";

        /// <summary>
        /// Each *_HOME_MSG string is exactly the matching plain message (SNS_MSG or LINE_MSG)
        /// followed by its *_FOOTER_MSG, so if you edit one part, edit the combined string to
        /// match.
        /// </summary>
        public const string TWITTER_HOME_MSG = "おやじにハマり中✩\nMyおやじマンションを公開！\n\n#おやじガーリー\nAndroid: https://short.example/tw-android\niOS: https://short.example/tw-ios\n";
        public const string TWITTER_FOOTER_MSG = "#おやじガーリー\nAndroid: https://short.example/tw-android\niOS: https://short.example/tw-ios\n";

        public const string LINE_HOME_MSG = "おやじにハマり中✩\nおやじGirly(狩)+でおやじ集めしない？\n\n#おやじガーリー\nAndroid: https://short.example/line-android\niOS: https://short.example/line-ios\n";
        public const string LINE_FOOTER_MSG = "#おやじガーリー\nAndroid: https://short.example/line-android\niOS: https://short.example/line-ios\n";

        //ストレージ
        public static readonly String STRAGE_PATH = Application.persistentDataPath + "/cache";
        /// <summary>
        /// These rely on STRAGE_PATH being declared above them. If it came later it would still be
        /// null here, and concatenation would give just "/CSV/".
        /// </summary>
        public static readonly String CSV_DIRECTORY_PATH = STRAGE_PATH + "/CSV/";
        public static readonly String ASSET_BUNDLE_DIRECTORY_PATH = STRAGE_PATH + "/AssetBundle/";
        public static readonly String VOICE_DIRECTORY_PATH = STRAGE_PATH + "/Voice/";
        /// <summary>
        /// A duplicate key in this initializer makes Add throw while the type initializes, which
        /// turns every later access to CommonConst into a TypeInitializationException. Keys are
        /// case-sensitive, and two keys can share one bundle name, as LAUNCHER and LAUNCHER_PREFAB
        /// both map to "Launcher".
        /// </summary>
        public static Dictionary<string, string> ASSET_BUNDLE_NAMES = new Dictionary<string, string>()
        {
            {"OYAJI_BEFORE","oyajibefore"},
            {"OYAJI_AFTER","oyajiafter"},
            {"EVOLVE_ITEM","evolve"},
            {"INTERIOR","interior"},
            {"GIRLY","girly"},
            {"MAP","map"},
            {"MAP_SS","new_mapss"},
            {"MINI_MAP","new_mini_Map"},
            {"MOB","mob"},
            {"NET","net"},
            {"NUMBER","numbers"},
            {"OBJECT","object"},
            {"OYAJI_EVOLVE","oyajievolve"},
            {"SUPPORT_ITEM","item"},
            {"SUPPORT_ITEM_SINGLE","item_single"},
            {"NET_SINGLE","net_single"},
            {"LAUNCHER","Launcher"},
            {"PUZZLE_ORB","puzzleOrb"},
            {"PUZZLE_ITEMS","puzzleItems"},
            {"PUZZLE_IMAGE","puzzle_image"},
            {"PAZZLE_GACHA_TICKET","gacha_ticket"},
            {"GACHA_CARDBOARD","gacha_cardboard"},
            {"GACHA_CARDBOARD_FRONT","gacha_cardboard_front"},
            {"GACHA_CARDBOARD_BACK","gacha_cardboard_back"},
            {"GACHA_RARTY_TEXT","gacha_rarity_text"},
            {"GACHA_FRAME","gacha_frame"},
            {"GACHA_PROBABILITY_LIST","gacha_probability_list"},
            {"GACHA_TICKET_MINI","gacha_ticket_mini"},
            {"DROP_ITEM_PREFAB","dropItem_prefab"},
            {"FOLLOW_OYAJI_PREFAB","follow_oyaji_prefab"},
            {"ITEM_PREFAB","item_prefab"},
            {"MAP_OBJECT","new_mapobj"},
            {"MOB_PREFAB","mob_prefab"},
            {"NET_PREFAB","net_prefab"},
            {"OBJECT_PREFAB","object_prefab"},
            {"OYAJI_PREFAB","oyaji_prefab"},
            {"PREVIEW_CURSOR_PREFAB","preview_cursor_prefab"},
            {"MAIN_SCENE_PREFAB_1","MotherObjct_Main_1"},
            {"MAIN_SCENE_PREFAB_2","MotherObjct_Main_2"},
            {"RESULT_SCENE_PREFAB_1","MotherObjct_Result_1"},
            {"RESULT_SCENE_PREFAB_2","MotherObjct_Result_2"},
            {"RESULT_SCENE_PREFAB_3","MotherObjct_Result_3"},
            {"SHOP_PREFAB_1","shop"},
            {"SHOP_PREFAB_2","shop_popup"},
            {"HOME_PREFAB_1","MotherObject_Home"},
            {"HOME_PREFAB_2","PopUpGroupObject"},
            {"LAUNCHER_PREFAB","Launcher"},
            {"HEADER_PREFAB","Header"},
            {"LOGIN_BONUS","LoginBonus_prefab"},
            {"MsgPopUp","MsgPopUp"},
            {"SE","se"},
            {"BGM","bgm"},
            {"MOB_VOICE","mobvoice"},
            {"OYAJI_VOICE","oyajivoice"}
        };

        /// <summary>
        /// Maps short scene keys to BGM asset names; a missing key throws if read with the indexer.
        /// </summary>
        public static Dictionary<string, string> BGM_NAMES = new Dictionary<string, string>()
        {
            {"TITLE","BGM_title"},
            {"HOME","BGM_home"},
            {"MISSION","BGM_mission_select"},
            {"SHOP","BGM_shop"},
            {"HISTORY","BGM_history"},
            {"MINIGAME","BGM_minigame_select"},
            {"PUZZLE","BGM_puzzle"},
            {"PUZZLE_FEVER","BGM_puzzle_fever_time"},
            {"PUZZLE_RESULT","BGM_puzzle_result"},
            {"GACHA","BGM_gacha"},
            {"GACHA_RESULT","BGM_gacha_result"},
            {"GACHA_SELECT","BGM_gacha_select"},
        };


        public enum AUDIO_CATEGORY
        {
            SE = 0,
            BGM = 1,
            VOICE = 2
        }


        /// <summary>
        /// Only the single digits 0–9 are keys, so a number with more than one digit must be split
        /// and looked up one digit at a time; for 42, that is 4 and then 2.
        /// </summary>
        public static Dictionary<int,string> NUM_MST = new Dictionary<int, string>()
        {   
            {0,"game_number_0"},
            {1,"game_number_1"},
            {2,"game_number_2"},
            {3,"game_number_3"},
            {4,"game_number_4"},
            {5,"game_number_5"},
            {6,"game_number_6"},
            {7,"game_number_7"},
            {8,"game_number_8"},
            {9,"game_number_9"},
        };

        /// <summary>
        /// Key 0 deliberately maps to null, and keys 1–25 map to scene names. Code that loads a
        /// scene from this table has to handle the null entry.
        /// </summary>
        public static Dictionary<int, string> SCENE_MST = new Dictionary<int, string>()
        {   
            {0,null},
            {1,"EtcMenu"},
            {2,"Home"},
            {3,"Main"},
            {4,"Mission"},
            {5,"PresentBox"},
            {6,"Shop"},
            {7,"Title"},
            {8,"WorldMap"},
            {9,"Adventure"},
            {10,"Ranking"},
            {11,"Download"},
            {12,"Result"},    
            {13,"Splash"},
            {14,"Tutorial"},
            {15,"PictureBook"},
            {16,"Transform"},
            {17,"MiniGameSelect"},
            {18,"PuzzleGameStart"},
            {19,"Puzzle"},
            {20,"OrbSet"},
            {21,"PuzzleResult"},
            {22,"MiniGameShop"},
            {23,"GachaList"},
            {24,"Gacha"},
            {25,"GachaResult"}

        };

        /// <summary>
        /// SCENE_MSTの添字
        /// </summary>
        public enum SCENE_NAMES
        {
            /// <summary>
            /// Traced against SCENE_MST: 4 gives "Mission", 7 gives "Title" and 8 gives "WorldMap".
            /// </summary>
            MISSIONMAIN = 4,
            TITLE = 7,
            MAPMAIN = 8
        }

        /// <summary>
        /// MsgConst.CAUTION_MSGの添字
        /// </summary>
        public enum CAUTION_MSG_TYPE
        {
            /// <summary>
            /// Each value is a key into MsgConst.CAUTION_MSG, so it must stay in step with that
            /// table.
            /// </summary>
            NOT_ENOUGH_GIRLY = 10,
            STAMINA_MSG = 11
        }

        /// <summary>
        /// メッセージポップの文字サイズ
        /// </summary>
        public struct _ANIME_SPEED
        {
            /// <summary>
            /// Plain int constants, fixed in each calling assembly when it is compiled.
            /// </summary>
            public const int _35 = 35;
            public const int _40 = 40;
        }

        public struct _COMMON_INT
        {
            public const int _1 = 1;
        }

        public static class ColorCodes
        {
            /// <summary>
            /// Color32 takes 0–255 bytes in RGBA order. These fields are static and not readonly,
            /// so assigning one changes the colour everywhere, but reading one returns a copy of
            /// the struct.
            /// </summary>
            public static Color32 white = new Color32(255, 255, 255, 255);
            /// <summary>
            /// Black here is 20,20,20, not pure 0,0,0.
            /// </summary>
            public static Color32 black = new Color32(20, 20, 20, 255);
            public static Color32 pink = new Color32(255, 73, 91, 255);
            public static Color32 skyBlue = new Color32(39, 123, 255, 255);
            public static Color32 deepOrange = new Color32(255, 119, 255, 255);
            public static Color32 orange = new Color32(255, 195, 0, 255);
            public static Color32 blue = new Color32(93, 202, 255, 255);

            /// <summary>
            /// Orb colours, paired by hue with the aura colours below.
            /// </summary>
            public static Color32 orbRed = new Color32(239, 52, 115,255);
            public static Color32 orbYellow = new Color32(238, 177, 32,255);
            public static Color32 orbGreen = new Color32(66, 255, 51,255);
            public static Color32 orbBlue = new Color32(70, 153, 223,255);
            public static Color32 orbPurple = new Color32(240, 83, 255, 255);

            public static Color32 auraRed = new Color32(255, 88, 0, 255);
            public static Color32 auraYellow = new Color32(255, 230, 90, 255);
            public static Color32 auraGreen = new Color32(89, 255, 75, 255);
            public static Color32 auraBlue = new Color32(64, 216, 255, 255);
            public static Color32 auraPurple = new Color32(239, 92, 255, 255);

            /// <summary>
            /// 127 is roughly half intensity on the 0–255 scale.
            /// </summary>
            public static Color32 darkGray = new Color32(127, 127, 127, 255);
        }

        /// <summary>
        /// パズルゲーム　ゲーム画面　オブジェクト属性
        /// </summary>
        public static Dictionary<int, Color> ELEMENT_COLOR = new Dictionary<int, Color>()
        {   
            {0, new Color(1f,0.52f,1f)},
            {1, new Color(1f,0.52f,0f)},
            {2, Color.green},
            {3, new Color(0.31f,0.58f,1f)},
            {4, new Color(1f,0.56f,1f)},
            {5, Color.white},
        };


        /// <summary>
        /// Chapters are 0–3, then END jumps to 99 and NONE to 100, so "past the last chapter" and
        /// "no tutorial" stay distinct from any chapter index.
        /// </summary>
        public enum PUZZLE_TUTORIAL
        {
            TUTORIAL_CHAP_1 = 0,
            TUTORIAL_CHAP_2 = 1,
            TUTORIAL_CHAP_3 = 2,
            TUTORIAL_CHAP_4 = 3,
            TUTORIAL_CHAP_END = 99,
            TUTORIAL_CHAP_NONE = 100
        }



        /// <summary>
        /// The values count up implicitly from 0, so CHAP_13 is 12 and TUTORIAL_CHAP_END is 13.
        /// Inserting a chapter shifts END and every value after it.
        /// </summary>
        public enum _TUTORIAL
        {
            TUTORIAL_CHAP_1 = 0,
            TUTORIAL_CHAP_2,
            TUTORIAL_CHAP_3,
            TUTORIAL_CHAP_4,
            TUTORIAL_CHAP_5,
            TUTORIAL_CHAP_6,
            TUTORIAL_CHAP_7,
            TUTORIAL_CHAP_8,
            TUTORIAL_CHAP_9,
            TUTORIAL_CHAP_10,
            TUTORIAL_CHAP_11,
            TUTORIAL_CHAP_12,
            TUTORIAL_CHAP_13,
            TUTORIAL_CHAP_END
        }

        //1080*1920
        public const float SCENE_WIDTH = 1080f;
        public const float SCENE_HEIGHT = 1920f;

        //750 * 1334
        public const float SCENE_MIDDLE_WIDTH = 750f;
        /// <summary>
        /// 750/1334 ≈ 0.5622, which is very close to 9:16 but not exact; scaling from the 1080×1920
        /// size by width alone gives a height of about 1333.3.
        /// </summary>
        public const float SCENE_MIDDLE_HEIGHT = 1334f;

        //540 * 960
        public const float SCENE_SMALL_WIDTH = 540f;
        /// <summary>
        /// Exactly half of 1080×1920 on both axes.
        /// </summary>
        public const float SCENE_SMALL_HEIGHT = 960f;

        /// <summary>
        /// These are static ints, not constants, so any code can change them at runtime and the new
        /// value is seen everywhere.
        /// </summary>
        public static int MAIN_GAME_RESULT_AD = 3;

        public static int MINI_GAME_RESULT_AD = 3;

        public static int HOME_REWARD_AD = 1;

        /// <summary>
        /// Endpoint and page addresses are const strings, fixed in each calling assembly at compile
        /// time, so changing one means rebuilding every assembly that reads it.
        /// </summary>
        public const string ALLEVAN_URL = "https://auth.example/id/api/";
        public const string NEWS_URL = "http://blog.example/news/";
        public const string HELP_URL = "http://game-site.example/sp/help/";
        public const string POLICY_URL = "https://corp.example/sp/terms/";
        public const string CREDIT_URL = "http://game-site.example/sp/credit/";
        public const string FUND_SETTLEMENT_URL = "http://www.game-site.example/sp/prepaid/";
        public const string REVIEW_URL = "https://play.google.com/store/apps/details?id=com.example.gameplus";
        public const string CONNECT_URL = "https://api.game-site.example/api/";
        public const string HOMEPAGE_URL = "http://game-site.example/sp/";
        
        //ガチャのタブ分け
        public const int NORMAL_GACHA_ID = 0;
        /// <summary>
        /// Gacha tab ids are not sequential: normal is 0, multiple is 1 and sub is 11.
        /// </summary>
        public const int SUB_GACHA_ID = 11; 
        public const int MULTIPLE_GACHA_ID = 1;

        //ガチャ消費物タイプ
        public const int GACHA_ITEM = 0;
        public const int GACHA_ORB = 1;

        /// <summary>
        /// These values come from the GACHA_ITEM and GACHA_ORB constants, so the enum and the ints
        /// cannot drift apart.
        /// </summary>
        public enum _gachaContentsType
        {
            ITEM = GACHA_ITEM,
            ORB = GACHA_ORB
        }

        //ガチャのレアリティ(TOP_RARITYが最高)
        public enum _gachaRarity
        {
            NONE = 0,
            RARE = 1,
            SUPER_RARE = 2,
            /// <summary>
            /// Tied to TOP_RARITY, so raising TOP_RARITY also raises ULTRA_RARE.
            /// </summary>
            ULTRA_RARE = TOP_RARITY
        }

        //レアリティテキスト画像の添字
        public enum _gachaResultRarity
        {
            /// <summary>
            /// This image index is zero-based, so each value is one less than the matching
            /// _gachaRarity value: RARE is 1 there and 0 here, and ULTRA_RARE is 3 there and 2
            /// here.
            /// </summary>
            RARE = 0,
            SUPER_RARE = 1,
            ULTRA_RARE = 2
        }

        //ガチャ消費数
        public const int NORMAL_GACHA_CONSUME_CNT = 1;
        /// <summary>
        /// Per-draw costs that go with the tab ids above: normal costs 1, sub costs 3 and multiple
        /// costs 1.
        /// </summary>
        public const int SUB_GACHA_CONSUME_CNT = 3;
        public const int MULTIPLE_GACHA_CONSUME_CNT = 1;

        /// <summary>
        /// An image file name in the same game_number_ naming set as the NUM_MST digit sprites.
        /// </summary>
        public const string MULTIPLE = "game_number_multiplied.png";
    }
}
