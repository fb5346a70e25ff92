/*
 * Builds form posts for a game server's endpoints and opens account, membership and ranking pages
 * in the browser. Nearly every request begins with createApiParam, which fills device and version
 * fields and, unless told not to, the saved login. Each public method then adds its own fields and
 * hands the form, an endpoint name and the caller's callback to HttpPost from the ServerAPI base.
 * Responses come back raw as WWW, and the nested Result class turns one into a success flag, an
 * optional error message and the RCV node of its JSON.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using SimpleJSON;

public class GameServerApi : ServerAPI {
	#region constants
	private const string LOGIN = "login";
	private const string GET_TR_GROUP_INFO = "get_trn_grp_info";
	private const string UPDATE_TR_RECORD = "update_trn_record_info";
	private const string SEND_GAME_STATUS = "insertusergamestatus";
	private const string GET_USER_INFO = "getuserinfo";
	private const string SEND_TOTAL_RECORD = "insertusertotalrecord";
	private const string GET_DOWNLOAD_INFO = "getdownloadinfo";
	private const string UPGRADE_MEMBERSHIP = "upgrade_member_new";
	private const string GET_CONTETNS_INFO = "getcontentsinfo";
	private const string GET_FAV = "getfav";
	private const string ADD_FAV = "addfav";
	private const string REMOVE_FAV = "removefav";
	#endregion
	
	/// <summary>
	/// The as-cast yields null when the shared ServerAPI instance is some other subclass, so
	/// callers get null rather than an exception.
	/// </summary>
	public static GameServerApi getInstance() {
		return ServerAPI.instance as GameServerApi;
	}
	
	protected override string getBaseUrl() {
		return Defines.API_BASE_URL;
	}
	
	protected override bool isEnableLog() {
		return Defines.Build.DEBUG_MODE;
	}
	
	private string getDeciveSig() {
		return "unity_win_app";
	}
	
	/// <summary>
	/// Returns a fresh form on each call, so callers can add fields freely. With withIdPass true,
	/// trial builds send only a fixed account name and no password, while other builds send the
	/// saved id and password from Settings. Login and the other pre-login calls pass false and
	/// supply their own credentials or none.
	/// </summary>
	public WWWForm createApiParam(bool withIdPass = true) {
		var form = new WWWForm ();
		form.AddField ("device", this.getDeciveSig());
		form.AddField ("device_name", SystemInfo.deviceModel);
		form.AddField ("macaddr", SystemInfo.deviceUniqueIdentifier);
		// The version field names differ by app type: one type sends ver, ver_code and course, and
		// every other type sends version and vercode.
		if (Defines.Build.APP_INFO.isSmartEnglishApp())
		{
			form.AddField ("ver", Defines.APP_VERSION);
			form.AddField ("ver_code", Defines.APP_VERCODE);
			form.AddField ("course", Defines.Build.APP_INFO.getCourse());
		}
		else
		{
			form.AddField ("version", Defines.APP_VERSION);
			form.AddField ("vercode", Defines.APP_VERCODE);
		}

		if (Defines.Build.DEBUG_MODE) {
			Debug.Log ("device: " + getDeciveSig() + "\ndeviceModel: " + SystemInfo.deviceModel + "macaddr: " + SystemInfo.deviceUniqueIdentifier +
			           "\nversion: " + Defines.APP_VERSION + "\nvercode: " + Defines.APP_VERCODE);
		}
		
		if (withIdPass) {
			if (Defines.Build.APP_INFO.isTrial()) {
				form.AddField ("account", "testtest");
			} else {
				form.AddField ("account", Settings.instance.saved_id);
				form.AddField ("pwd", Settings.instance.saved_pass);
				
				if (Defines.Build.DEBUG_MODE) {
					Debug.Log ("account: " + Settings.instance.saved_id + "\npwd: ****");
				}
			}
		}
		
		return form;
	}
	
	/// <summary>
	/// Appends the query string that lets a web page recognise the logged-in device and user; a
	/// question mark is always added, so page_url must carry no query of its own.
	/// </summary>
	private string makeUrlWithLogined(string page_url) {
		string real_url = page_url;
		
		real_url += "?macaddr=" + SystemInfo.deviceUniqueIdentifier;
		real_url += "&user_id=" + Settings.instance.saved_id;
		real_url += "&act_type=app_login";
		var now = System.DateTime.Now;
		// Packs the local date into a yyyymmdd integer and adds a fixed offset, so the value
		// changes once a day; month 3 and day 7 give 0307 in the last four digits before the
		// offset.
		var pkcs = now.Year*10000 + now.Month*100 + now.Day + 15002;
		real_url += "&pkcs=" + pkcs;
		
		if (Defines.Build.DEBUG_MODE) {
			Debug.Log ("open a url: " + real_url);
		}
		
		return real_url;
	}

	public void openMembershipPage() {
		var url = this.makeUrlWithLogined(Defines.MEMBERSHIP_URL);
		Application.OpenURL (url);
	}

	public void openMyPage() {
		var url = this.makeUrlWithLogined(Defines.HOME_URL);
		Application.OpenURL (url);
	}

	/// <summary>
	/// Only the user name is URL-escaped; course and the two numbers go into the query as they are.
	/// </summary>
	public void openRankingPage(string course, string user_name, int curr_rank, int total) {
		var url = Defines.RANKING_URL + "?" + string.Format("course={0}&name={1}&rank={2}&total={3}",
		                                                    course, WWW.EscapeURL(user_name), curr_rank, total);
        Debug.Log("open url: " + url);
        Application.OpenURL(url);
	}
	
	/// <summary>
	/// Starts from a form without saved credentials and adds the typed ones, so a login attempt
	/// never mixes in the previously saved pair.
	/// </summary>
	public void login(string id, string pass, Action<WWW> response) {
		var form = this.createApiParam (withIdPass:false);
		form.AddField ("account", id);
		form.AddField ("pwd", pass);
		form.AddField ("type", Defines.Build.APP_INFO.getLoginType());
		// The first flag is added only on a first run; on later runs the field is left out rather
		// than sent as zero.
		if (Settings.instance.is_first_run) {
			form.AddField ("first", 1);
		}
		
		if (Defines.Build.RELEASE_MODE == false) {
			Debug.Log("account: " + id);
			Debug.Log("pwd: ****");
		}
		
		this.HttpPost (GameServerApi.LOGIN, form, response);
	}
	
	/// <summary>
	/// Trial login sends only a password, with no account, to its own endpoint name.
	/// </summary>
	public void loginAsTrial(string password, Action<WWW> response) {
		var form = this.createApiParam (withIdPass:false);
		form.AddField ("pwd", password);
		this.HttpPost ("loginonlypassword", form, response);
	}

	public void getUserGameStatus(Action<WWW> response) {
		var form = this.createApiParam (withIdPass:false);
		this.HttpPost (GameServerApi.GET_USER_INFO, form, response);
	}

	/// <summary>
	/// Posts progress after play; level data, study counts and the study rate come from UserData
	/// and ShowStudyRate rather than from parameters.
	/// </summary>
	public void insertUserGameStatus(int curr_lv, int stage_lv, int correct_count, string exam_unique_key, int exam_total_questions, int exam_correct_questions, string exam_type, Action<WWW> response) {		
		
		var form = this.createApiParam ();
		form.AddField ("correct_count", correct_count);
		
		form.AddField ("level", curr_lv);
		// The server receives MAX_LV plus one, so a MAX_LV of 9 goes out as 10.
		form.AddField ("max_level", UserData.instance.MAX_LV + 1);
		form.AddField ("class", UserData.instance.rank);
		form.AddField ("phrase", UserData.instance.plays);
		form.AddField ("pattern", UserData.instance.patterns);
		var rate = ShowStudyRate.getCurrentStudyRate ();
		// The rate is scaled to a percentage with default formatting, so 0.25 is sent as "25".
		var rate_str = string.Format ("{0}", rate * 100);
		form.AddField ("english_brain_rate", rate_str);
		form.AddField ("memory_number_of_times", UserData.instance.remember_count);
		
		// The three exam fields are sent together only when the key is non-empty, but exam_type is
		// sent every time, even without an exam key.
		if (System.String.IsNullOrEmpty(exam_unique_key) == false) {
			form.AddField ("exam_unique_key", exam_unique_key);
			form.AddField ("exam_total_questions", exam_total_questions);
			form.AddField ("exam_correct_questions", exam_correct_questions);
		}
		form.AddField ("exam_type", exam_type);
		
		if (Defines.Build.DEBUG_MODE) {
			Debug.Log ("--- insertUserGameStatus ---");
			var debug_msg =
				"account: " + Settings.instance.saved_id + 
				"\npwd: ****" +
				"\ndevice: " + getDeciveSig () +
				"\ncorrect_count: " + correct_count +
				"\nlevel: " + curr_lv +
				"\nclass: " + UserData.instance.rank +
				"\nphrase: " + UserData.instance.plays +
				"\npattern: " + UserData.instance.patterns +
				"\nexam_unique_key: " + exam_unique_key +
				"\nexam_total_questions: " + exam_total_questions +
				"\nexam_correct_questions: " + exam_correct_questions +
				"\nenglish_brain_rate: " + rate_str +
				"\nmemory_number_of_times: " + UserData.instance.remember_count
			;
			Debug.Log(debug_msg);
		}
		
		this.HttpPost (GameServerApi.SEND_GAME_STATUS, form, response);
	}

	/// <summary>
	/// The casts turn each score of the record into an int before sending; current_brain_speed is
	/// passed without a cast.
	/// </summary>
	public void insertTotalRecord_forBrainTr(System.DateTime date, BrainDocTrRecord.Item record, Action<WWW> response) {
		var form = this.createApiParam ();
		form.AddField ("check_date", DateTimeUtils.DateTimeToStr(date));
		form.AddField ("listening", (int)record.getListenRank());
		form.AddField ("memory", (int)record.eng_remember);
		form.AddField ("japanese", (int)record.speed_jp);
		form.AddField ("english", (int)record.speed_en);
		form.AddField ("english_element", (int)record.lv1);
		form.AddField ("english_middle", (int)record.lv2);
		form.AddField ("english_high", (int)record.lv3);
        form.AddField("current_brain_speed", record.read_per_min_en);
		
		// The first reading speed comes from the stored brain-doc record, not from the record
		// being sent.
		form.AddField ("first_brain_speed", UserData.instance.trRecords.brainDoc_record.getFirstReadSpeed());

		this.HttpPost(SEND_TOTAL_RECORD, form, response);
	}
	
	/*
	 * listening
	 * reading
	 * memory
	 * category1
	 * category2
	 * 
	 * listening_for_chart
	 * reading_for_chart
	 * memory_for_chart
	 * category1_for_chart
	 * category2_for_chart
	 * 
	 * brain_speed_voice
	 * brain_speed_word
	 * brain_speed_listening
	 * brain_speed_reading
	 * 
	 * brain_speed_word_for_chart
	 * brain_speed_voice_for_chart
	 * brain_speed_listening_for_chart
	 * brain_speed_reading_for_chart
	 */
	public void insertTotalRecord_raw(System.DateTime date,
	                                  int listening,
	                                  int reading,
	                                  int memory,
	                                  int category1,
	                                  int category2,
	                                  int listening_for_chart,
	                                  int reading_for_chart,
	                                  int memory_for_chart,
	                                  int category1_for_chart,
	                                  int category2_for_chart,
	                                  float brain_speed_word,
		                              int brain_speed_voice,
		                              float brain_speed_listening,
		                              int brain_speed_reading,
		                              int brain_speed_word_for_chart,
		                              int brain_speed_voice_for_chart,
		                              int brain_speed_listening_for_chart,
		                              int brain_speed_reading_for_chart,
	                                  Action<WWW> response) {
		
		// Sends every score field the server reads; fields with no source value (moment, the
		// category3 pair and status) go out as empty strings rather than being left off.
		var form = this.createApiParam ();
		
		form.AddField ("check_date", DateTimeUtils.DateTimeToStr(date));
		form.AddField ("listening", listening);
		form.AddField ("reading", reading);
		form.AddField ("memory", memory);
		form.AddField ("moment", string.Empty); // moment, 순간 어휘력 값이 없으므로 모두 empty string으로 보낸다.	
		form.AddField ("category1", category1);
		form.AddField ("category2", category2);
		form.AddField ("category3", string.Empty); // category3, 종합지수 값이 없으므로 empty string으로 보낸다.
	
		form.AddField ("listening_for_chart", listening_for_chart);
		form.AddField ("reading_for_chart", reading_for_chart);
		form.AddField ("memory_for_chart", memory_for_chart);
		form.AddField ("category1_for_chart", category1_for_chart);
		form.AddField ("category2_for_chart", category2_for_chart);
		form.AddField ("category3_for_chart", string.Empty);

		form.AddField ("brain_speed_voice", brain_speed_voice);
		// The two float speeds are sent as their ToString text, and the rest as ints.
		form.AddField ("brain_speed_word", brain_speed_word.ToString());
		form.AddField ("brain_speed_listening", brain_speed_listening.ToString());
		form.AddField ("brain_speed_reading", brain_speed_reading);
		
		form.AddField ("brain_speed_word_for_chart", brain_speed_word_for_chart);
		form.AddField ("brain_speed_voice_for_chart", brain_speed_voice_for_chart);
		form.AddField ("brain_speed_listening_for_chart", brain_speed_listening_for_chart);
		form.AddField ("brain_speed_reading_for_chart", brain_speed_reading_for_chart);

		form.AddField ("status", string.Empty);
		
		this.HttpPost(SEND_TOTAL_RECORD, form, response);
	}
	
	public void registerMembership(string user_name, bool is_female, Action<WWW> response) {
		var form = this.createApiParam ();
		form.AddField ("name", user_name);
		form.AddField ("sex", is_female ? "f" : "m");
		
		this.HttpPost (GameServerApi.UPGRADE_MEMBERSHIP, form, response);
	}

	/// <summary>
	/// This overload, the next one and searchContents all post to the same endpoint and differ only
	/// in the field they add: a from_idx and count page, an idx_list, or a search_key.
	/// </summary>
	public void getContents(int from_idx, int count, Action<WWW> response) {
		var form = this.createApiParam ();
		form.AddField ("from_idx", from_idx);
		form.AddField ("count", count);
		this.HttpPost (GameServerApi.GET_CONTETNS_INFO, form, response);
	}

	public void getContents(int[] pkidx_list, Action<WWW> response) {
		var form = this.createApiParam ();
		form.AddField ("idx_list", DataLib.arrayToString (pkidx_list));
		this.HttpPost (GameServerApi.GET_CONTETNS_INFO, form, response);
	}
	
	public void searchContents(string searchKeyword, Action<WWW> response) {
		var form = this.createApiParam ();
		form.AddField ("search_key", searchKeyword);
		
		if (Defines.Build.DEBUG_MODE) {
			Debug.Log("search_key: " + searchKeyword);
		}
		
		this.HttpPost (GameServerApi.GET_CONTETNS_INFO, form, response);
	}

	public void getFavorite(Action<WWW> response) {
		var form = this.createApiParam ();
		this.HttpPost (GameServerApi.GET_FAV, form, response);
	}
	
	/// <summary>
	/// Add and remove send the same pkidx_list field and differ only in endpoint.
	/// </summary>
	public void addFavorite(IEnumerable<int> pkidx_list, Action<WWW> response) {
		var form = this.createApiParam ();
		form.AddField ("pkidx_list", DataLib.arrayToString (pkidx_list));
		
		this.HttpPost (GameServerApi.ADD_FAV, form, response);
	}
	
	public void removeFavorite(IEnumerable<int> pkidx_list, Action<WWW> response) {
		var form = this.createApiParam ();
		form.AddField ("pkidx_list", DataLib.arrayToString (pkidx_list));
		
		this.HttpPost (GameServerApi.REMOVE_FAV, form, response);
	}

	public void getTrialUnlockCodes(Action<WWW> response) {
		// Unlike the other calls, this passes a full address and no form to HttpPost_raw, so no
		// device, version or account fields are sent.
		this.HttpPost_raw ("https://admin.sample-host.example/samples/key_load.php", null, response);
	}

	public void getDownloadInfo(int grade, DateTime regdate, Action<WWW> response) {
		Debug.Log ("--- getDownloadInfo ---");
		// Trial users get no request: the callback runs at once with a WWW made from an empty URL.
		if (UserData.instance.is_trial == true) {
			response (new WWW(string.Empty));
			return;
		}
		
		var form = createApiParam ();
		// 예비초등 - 1학년 (1), 유치원 26개월부터 38개월 (5), 유치원 39개월부터 50개월(4) 유치원 51개월부터 63개월(3)
		form.AddField ("grade", grade <= 2 ? 1 : grade);

		Debug.Log ("grade: " + grade);
		Debug.Log ("--- END ---");
		
		this.HttpPost(GameServerApi.GET_DOWNLOAD_INFO, form, response);
	}
	
	/// <summary>
	/// Wraps a raw response. It counts as successful only when the text is non-empty, parses to
	/// JSON with an RCV entry, RCV is not the text null, and RCV carries neither err_reason nor
	/// err_msg.
	/// </summary>
	public class Result {
		bool validResult = false;
		public string message = null;
		public JSONNode jsonNode = null;
		
		public Result(WWW www) {
			validResult = www != null && System.String.IsNullOrEmpty(www.text) == false;
			if (validResult) {
				JSONNode node = JSON.Parse(www.text);
				// SimpleJSON's node for a missing key compares equal to null, so these checks test
				// for absent keys.
				if (node != null && node["RCV"] != null) {
					this.jsonNode = node["RCV"];
					if (this.jsonNode.Value.Equals("null")) {
						validResult = false;
					} else if (this.jsonNode["err_reason"] != null) {
						this.message = this.jsonNode["err_reason"].Value;
						validResult = false;
					} else if (this.jsonNode["err_msg"] != null) {
						this.message = this.jsonNode["err_msg"].Value;
						validResult = false;
					}
				} else {
					validResult = false;
				}
			}
		}
		
		public bool is_success {
			get {
				return this.validResult;
			}
		}
	}
}
