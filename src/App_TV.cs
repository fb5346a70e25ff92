/*
 * App_SmartEnglish with the API, downloads and home moved to another host and the test login type;
 * ranking and registration keep the parent's addresses.
 */
using UnityEngine;

public class App_TV : App_SmartEnglish
{
	public override string getApiBaseUrl() { return "https://event.english-app.example/api/"; }
	public override string getLoginType()		{ return "ietest"; }
    public override string getDownloadBaseUrl() { return "https://event.english-app.example/i?f=/"; }
    public override string getHomeUrl() { return "https://event.english-app.example/"; }
}
