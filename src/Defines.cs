/*
 * Central constants and lookups: build flags, the single AppBuildInfo behind every server and page
 * address, platform checks, local data paths and file names, prefab names, UI tags, required disk
 * space and sample reading text. The address and limit properties read Build.APP_INFO on every
 * access, so choosing the variant there changes them all.
 */
using UnityEngine;

public static class Defines
{
    public static class Build
    {
        /// <summary>
        /// Fixed at true, which makes DEBUG_MODE false and therefore every Debug flag below false.
        /// </summary>
        public static bool RELEASE_MODE { get { return true; } }
        public static bool DEBUG_MODE { get { return ! RELEASE_MODE; } }

		static AppBuildInfo __app_build_info_instance = null;
		/// <summary>
		/// Created on first access, always as App_SmartEnglish; this line decides which build
		/// variant the whole app uses.
		/// </summary>
		public static AppBuildInfo APP_INFO { get { if (__app_build_info_instance == null) __app_build_info_instance = new App_SmartEnglish (); return __app_build_info_instance;	} }
		public static bool IS_SMART_ENG_APP { get { return APP_INFO.isSmartEnglishApp();		} }
	}

    public class Debug
    {
        /// <summary>
        /// Each flag is ANDed with DEBUG_MODE, so the literal after it only matters in a debug
        /// build.
        /// </summary>
        public static bool USER_AS_TRIAL { get { return Defines.Build.DEBUG_MODE && false;} }
        public static bool USER_IS_REGISTERED { get { return Defines.Build.DEBUG_MODE && false; } }
        public static bool RESET_TRIAL_UNLOCK_CODE { get { return Defines.Build.DEBUG_MODE && true; } }
        public static bool MUST_PASS_ENG_TEST { get { return Defines.Build.DEBUG_MODE && true; } }
        public static bool SET_FIRST_RUN { get { return Defines.Build.DEBUG_MODE && false; } }
        public static bool UNLIMITED_MOVE_PAGE { get { return Defines.Build.DEBUG_MODE && false; } }
        public static bool USE_ONLY_OPEN_EARS { get { return Defines.Build.DEBUG_MODE && false; } }
    }

    public class Environment
    {
        /// <summary>
        /// True only on an iOS device build, never in the editor.
        /// </summary>
        public static bool USE_PLATFORM_PLAYER { get { return Application.platform == RuntimePlatform.IPhonePlayer && !Application.isEditor; } }
		public static bool USE_SOUND_STRETCH	{	get	{	return true;	} }
        public const bool ENABLE_OPEN_EARS = false;
        public static bool is_standalone { get { return true; } }
        /// <summary>
        /// True on Android, or on iOS when is_support_siri passes.
        /// </summary>
        public static bool is_support_SPEECH_TO_TEXT {
            get {
                if (Application.platform == RuntimePlatform.Android || is_support_siri) return true;
                return false;
            }
        }

        public static bool is_support_siri {
            get {
                // Logs the OS version only in debug builds, before the platform is checked.
                if (Defines.Build.DEBUG_MODE) {
                    UnityEngine.Debug.Log("iOS Ver: " + IOSUtils.getOSVer());
                }
                // Passes only on the iOS player, with USE_ONLY_OPEN_EARS off and IOSUtils
                // reporting a version of 10 or higher.
                if (Application.platform != RuntimePlatform.IPhonePlayer) return false;
                if (Defines.Debug.USE_ONLY_OPEN_EARS) return false;
                return IOSUtils.getOSVer() >= 10;
            }
        }
    }

    /// <summary>
    /// Each address is computed from the current build info on every read, with no caching here.
    /// </summary>
    public static string API_BASE_URL { get { return Defines.Build.APP_INFO.getApiBaseUrl (); } }
    public static string HOME_URL		{	get	{	return Defines.Build.APP_INFO.getHomeUrl ();	}	}
    public static string RANKING_URL { get { return Defines.Build.APP_INFO.getRankingUrl(); } }
    public static string NOTICE_URL { get { return Defines.Build.APP_INFO.getNoticsUrl (); } }
	public static string HELP_URL { get { return Defines.Build.APP_INFO.getHelpUrl(); } }
	public static string REGISTER_URL { get { return Defines.Build.APP_INFO.getRegisterUrl(); } }
	public static string FIND_PASS_URL { get { return Defines.Build.APP_INFO.getFindPassUrl(); } }
	public static string MEMBERSHIP_URL { get { return Defines.Build.APP_INFO.getMemberShipUrl(); } }
    public static string DOWANLOAD_BASE_URL { get { return Defines.Build.APP_INFO.getDownloadBaseUrl (); } }

	/// <summary>
	/// Caps the word count at the build's phrase limit, for example 1680 for App_SmartEnglish or 60
	/// for its trial.
	/// </summary>
	public static int MAX_WORD_COUNT		{	get	{	return Defines.Build.APP_INFO.getMaxPhraseCount();	}	}

	public static class Path
    {
        /// <summary>
        /// The config, app data and download roots all resolve to the same persistent data folder
        /// with a trailing slash; the subfolders below are appended to DOWNLOAD.
        /// </summary>
        public static string LOCAL_CONFIG_PATH { get { return APP_DATA; } }
        public static string APP_DATA { get { return Application.persistentDataPath + "/";  } }
        public static string TEMP { get { return Application.persistentDataPath + "/temp/"; } }
        public static string DOWNLOAD { get { return Application.persistentDataPath + "/"; } }
        public static string BraindDocSound { get { return Defines.Path.BASIC_DATA; } }
        public static string SYSTEM_DATA { get { return DOWNLOAD + "sys/";  } }
        public static string BASIC_DATA { get { return DOWNLOAD + "patterns/";  } }
        /// <summary>
        /// Grade folders are named by number, so grade 3 gives the persistent folder plus "3/".
        /// </summary>
        public static string getTrDataPath(int grade) { return DOWNLOAD + grade + "/"; }
        /// <summary>
        /// Depends on UserData.instance for the mapping from level to grade.
        /// </summary>
        public static string getTrDataPathByLv(int lv) { int grade = UserData.instance.getDlcNumByLevel(lv); return getTrDataPath(grade); }

		/// <summary>
		/// Groups five levels per grade with integer division: levels 1 to 5 give grade 1, and
		/// level 7 gives (6 / 5) + 1 = 2. Level 0 also gives 1, because C# division truncates
		/// toward zero.
		/// </summary>
		public static string getCsvName(int level_1base) { int grade = ((level_1base - 1) / 5) + 1; return getCsvNameByDlcNum (grade); }
		/// <summary>
		/// Pads the grade to three digits after the build's data prefix; with App_SmartEnglish,
		/// grade 2 gives "i_csv002.csv".
		/// </summary>
		public static string getCsvNameByDlcNum(int grade) { return string.Format (Defines.Build.APP_INFO.getDataZipPrefix () + "csv{0:000}.csv", grade); }
		/// <summary>
		/// Unlike getCsvName, takes the grade from UserData's level mapping and returns the full
		/// local path, grade folder included.
		/// </summary>
		public static string getLocalCsvFilename(int level_1base) { int grade = UserData.instance.getDlcNumByLevel(level_1base); return getTrDataPath(grade) + getCsvNameByDlcNum(grade); }
        /// <summary>
        /// Same as getLocalCsvFilename but keyed by rank through getDlcNumByRank.
        /// </summary>
        public static string getLocalCsvFilename_byRank(int rank) { int grade = UserData.instance.getDlcNumByRank(rank); return getTrDataPath(grade) + getCsvNameByDlcNum(grade); }

		public static string RECORD_PATH { get { return DOWNLOAD + "rec/"; } }
		public static string BUNDLE_SOUND_ZIP	{	get	{	return "eng_sound_0001_ogg.zip";	}	}
		public const string FMT_PATH_IMG = "eng_image/{0}";
		public const string FMT_PATH_SOUND = "eng_sound/{0}";
		public const string TRIAL_IMAGE_ZIP = "eng_image_0001.zip";
    }
    public static class Prefabs
    {
        public const string MAIN_MENU = "MainMenu";
        public const string BRAIN_TRAINING = "BrainDoc";
        public const string ENGLISH_TRAINING = "EnglishTr";
        public const string TODAY_TRAINING = "TodayTr";		//概観
        public const string HELP = "Help";
        public const string SPEED_TRAINING = "SpeedTr";		//スピード
        public const string ENGLISH_TEST = "EnglishTest";
        public const string ENGLISH_SPEAK_TEST = "EnglishSpeakTest";
        public const string LISTENING_TRAINING = "ListeningTr";
        public const string READING_TRAINING = "ReadingTr";	//集中力
        public const string REMEMBER_TRAINING = "RememberTr";	//記憶力
        public const string INSTALL_WORDS = "InstallWords";
        public const string SPEED_REMEMBER = "SpeedRememberTr";
        public const string FLASHBACK_TRAINING = "FlashBackTr";	//フラッシュバック
        public const string EYE_MUSCLE = "EyeMuscleTr";			//眼筋
        public const string VIEW_EXPANSION = "ViewExpansionTr";	//視野拡大
        public const string FIXED_READING = "FixedReadingTr";	//固定リーディング
        public const string MOVING_READING = "MovingReadingTr";	//移動リーディング
        public const string RECOGNITION = "RecognitionTr";	//認識力
        public const string TRAINING_RESULT = "TrResultReport";
		public const string LIST_ITEM_BRAINDOC_RES = "braindoc_res"; 
        public const string LIST_ITEM_TODAY_TR_RES = "today_tr_res"; 
        public const string LIST_ITEM_ENGLISH_TR_RES = "eng_tr_res"; //日替わりトレーニングリソース
        public const string LIST_ITEM_SPD_3MIN_TR_RES = "speed_3min_tr_res";
        public const string LIST_ITEM_SPD_5MIN_TR_RES = "speed_5min_tr_res";
    }
	public const string APP_VERSION = "1.63";	//Bundle Version Code
	public const int APP_VERCODE = 119;			//Version Code for Android
	public static class Tags
    {
        /// <summary>
        /// These must match tags set on scene objects; App.getUIRoot finds the UI root by UIRoot.
        /// </summary>
        public const string UIRoot = "UI_ROOT";
        public const string SingleInstance = "SingleInstance";
    }

	public const long REQ_SPACE_PATTERN_DATA_IMG = 0x05000000L;	//80MB
	public const long REQ_SPACE_PATTERN_DATA_SND = 0x02800000L;	//40MB
	public const long REQ_SPACE_RANK_DATA_IMG	 = 0x3C00000L;	//60MB
	public const long REQ_SPACE_RANK_DATA_SND	 = 0x0A00000L;	//10MB

	/// <summary>
	/// DATA_READING_EN is the opening of DATA_SPD_READING, cut off mid-sentence.
	/// </summary>
	public const string DATA_READING_EN = "Long long ago, there was an old man and his wife living in harmony at the foot of a mountain. One day, as usual, the old man went up the mountain to do farmwork";
	public const string DATA_SPD_READING = "Long long ago, there was an old man and his wife living in harmony at the foot of a mountain. One day, as usual, the old man went up the mountain to do farmwork and his wife went to the river to do the laundry.";
}
