using UnityEngine;
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;

public class NetworkManager : MonoBehaviour {
	/// <summary>
	/// Prefix for every GET built in networkGetCallback; setServerType replaces it. POST bodies do
	/// not use it, because networkPostCallback and the Android plugin path both send to secureURL.
	/// </summary>
	protected string baseURL = "http://game.example/";		// common baseurl for Korea
	/// <summary>
	/// Prefix for all POSTs, both through WWW in networkPostCallback and through the Android plugin
	/// for login and join. With the two test server types in setServerType it is set to a plain
	/// http address, so POSTs to those servers are not sent over TLS.
	/// </summary>
	protected string secureURL = "https://game.example/";	// for secure issue
	
	/// <summary>
	/// Overwritten by networkGetLoading with the base_url from the loading reply, and that value is
	/// passed on to AssetBundleManager.setBaseURL.
	/// </summary>
	protected string AssetURL = "https://assets.game.example/resources/images/assets/";	// common Asset URL
	protected string GPSLatitude = "37.55997";
	protected string GPSLongitude = "126.97530";
	
	/// <summary>
	/// The GameManager component on the same GameObject. It is fetched in Start and again when each
	/// request starts, parsed data is written into its GM member, and failures are reported through
	/// its setNetworkError so that callers can test getNetworkError afterwards.
	/// </summary>
	protected GameManager GM;
	protected ArchievementManager ACM;
	/// <summary>
	/// Empty until networkPostLogin stores data.token from the login reply. From then on
	/// networkPOST adds it as a "token" field to every POST except user/login and user/new, while
	/// GET requests never carry it.
	/// </summary>
	protected string token;							// user's authenticate identifier

    /// <summary>
    /// Read by the calls that build an encryptedString (join, login, register, password and the
    /// three quest results). When true they clear their plain fields and send only encryptedString.
    /// When false they send the plain fields and encryptedString side by side.
    /// </summary>
    public bool encryptedConnect;
    /// <summary>
    /// Set by setServerType and returned by getServerType; the URL prefixes are never derived from
    /// it later, only at the moment setServerType runs.
    /// </summary>
    private Constains.serverList nowServer;					// set the management server type
																										//		USE : Constains.serverList.~~~~

	protected Dictionary<string, JSONNode> parseTextList = new Dictionary<string, JSONNode>();		// Callback(jsonstring)에서 파싱된 리스트를 리턴못해주니까,
																									// 클래스 변수로 등록 하고
																									// networkCallbackStatus에서 메시지 받으면, 리스트에 해당 파싱된 리스트를 옮김
	public Dictionary<string, bool> networkCallbackStatus = new Dictionary<string, bool>();		// networkCallbackStatus으로 콜백 함수가 콜 된 유무를 파악함



    /// <summary>
    /// Records the server type and, from the same value, sets both URL prefixes. A server value
    /// without a case still updates nowServer but leaves the previous URLs in place. Each request
    /// reads baseURL or secureURL at the moment it builds its URL, so a request already past that
    /// point keeps the old server.
    /// </summary>
    public void setServerType(Constains.serverList sv)
    {
        nowServer = sv;
        
        switch (sv)
        {
            case Constains.serverList.KR_MainServer:
                baseURL = "http://game.example/";
			    secureURL = "https://game.example/";
                break;
            
            case Constains.serverList.KR_TestServer:
                baseURL = "http://beta.game.example/";
			    secureURL = "http://beta.game.example/";
                break;

            case Constains.serverList.JP_MainServer:
                baseURL = "http://jp.game.example/";
                secureURL = "https://api.jp.game.example/";
                break;

            case Constains.serverList.JP_TestServer:
                baseURL = "http://dev.jp.game.example/";
                secureURL = "http://dev.jp.game.example/";
                break;
        }
    }

    public Constains.serverList getServerType()
    {
        return nowServer;
    }

	/// <summary>
	/// DontDestroyOnLoad keeps this object, and with it GM, ACM, the token and both request tables,
	/// alive across scene loads. Both managers are looked up on this same GameObject, so
	/// GameManager and ArchievementManager have to sit next to this component, or GM stays null and
	/// every request fails when it touches GM.
	/// </summary>
	void Start () {
		DontDestroyOnLoad(gameObject);
		GM = this.GetComponent<GameManager>();
		ACM = this.GetComponent<ArchievementManager>();
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	// INIT Network Manager
	public void initNetworkManager() {
		
	}

	// 파싱된 리스트를 초기화
	public void networkClearParseTextList() {
		// parseTextList.Add rejects a key that is already present. A second request whose reply is
		// filed under the same path therefore needs this call in between; otherwise both the Add
		// in the try block and the one in the catch throw, and the new reply is never stored.
		parseTextList.Clear();
	}

    // Template function for network "GET"
	protected IEnumerator networkGET(string type) {
		// Overload for GETs with no parameters. The empty dictionary leads to a URL that ends in
		// "?" with nothing after it.
		Dictionary<string, string> networkCallList = new Dictionary<string, string>();
		
		yield return StartCoroutine( networkGET(type, networkCallList) );

        yield return null;
	}

	// Template function for network "GET"
	protected IEnumerator networkGET(string type, Dictionary<string, string> networkGetValue) {
		// Re-reading GM lets a request work even if it starts before Start has run. The Add
		// requires that no flag for the same type is still present from a request in flight.
		// CheckTimeOut removes the flag when a request finishes or times out, and a leftover flag
		// makes Add throw and ends this coroutine.
		GM = this.GetComponent<GameManager>();		
		networkCallbackStatus.Add(type, false);
		
		string networkURL = baseURL + type;									// Connect Network URL
		List<string> networkCallList = new List<string>();					// Network parameters List
		
		foreach( KeyValuePair<string, string> networkGetValueNode in networkGetValue ) {
			networkCallList.Add(networkGetValueNode.Key);
			networkCallList.Add(networkGetValueNode.Value);
		}
		
		string[] sdkver = SystemInfo.operatingSystem.Split(' ');			// Device OS version split

		// Both the download and the filing of the parsed reply happen inside networkGetCallback,
		// so this coroutine ends only after parseTextList holds an entry (possibly null) for the
		// reply.
		yield return StartCoroutine( networkGetCallback( type, networkGetValue ) );

        yield return null;
	}


	// Template function for networkGET Data 
	protected IEnumerator networkGetCallback(string type, Dictionary<string, string> value) {
		// Starts as null. In C#, concatenating onto a null string treats it as empty, so with no
		// parameters it stays null and the URL comes out as baseURL + type + "?".
		string networkGetString = null;

		foreach(KeyValuePair<string, string> networkGetValueNode in value) {
			// Each pair appends key=value&, so {user_id: 12, condition: 0} produces
			// "user_id=12&condition=0&" with a trailing ampersand, which ends up at the end of the
			// query.
			networkGetString += networkGetValueNode.Key + "=" + networkGetValueNode.Value+"&";
		}
		
		WWW www = new WWW(baseURL + type + "?"+networkGetString);
		
		
		// WaitForRequest waits until the download finishes and turns a transport error into
		// GM.setNetworkError, which the check below then sees.
		yield return StartCoroutine(WaitForRequest(www));
		
		JSONNode tmpParseText = null;
		
		// While GM reports a network error, the reply is not parsed and tmpParseText stays null.
		// The try block below then fails on the null node, and the catch files null under type.
		// That way the caller's lookup still finds a key, and its own error check skips the null.
		if(!GM.getNetworkError()) {
				tmpParseText = JSON.Parse(www.text);
		}

		CommonFunc.DebugLOG("Get callback(" + type + ") : " + www.text);
		
		// For GET the pending flag is set as soon as any reply has arrived, before parsing.
		// CheckTimeOut therefore finds it true even when the reply turns out to be an error or
		// cannot be parsed, and it never reports a timeout for a GET that got any answer.
		networkCallbackStatus[type] = true; 	// 리턴 메시지를 받았으니 성공으로 체크, 나중에 타임아웃 체크문에서 파악함
		
		yield return null;
		
		try {
			// A reply that carries data.error is filed under the requested type, not under its
			// api_uri. Every entry in networkCallbackStatus is then marked done, so every
			// CheckTimeOut loop waiting at that moment ends at its next poll instead of running to
			// its 5-second limit.
			if(tmpParseText["data"]["error"] != null) {													// Callback message check for Error code
				GM.setNetworkError(true, (string) tmpParseText["data"]["error"]);						//		SET error code_parsing
				parseTextList.Add( type, tmpParseText );												//		Add Parsing list

				// The keys are copied into a list first. Assigning through the indexer while
				// enumerating the same dictionary invalidates the enumerator and throws, so the
				// flags are set in a second loop over the copied keys.
				List<string> keyList = new List<string>();
				foreach(KeyValuePair<string, bool> keyNode in networkCallbackStatus) {
					keyList.Add(keyNode.Key);
				}

				for(int i = 0; i < networkCallbackStatus.Count; i++) {
					networkCallbackStatus[keyList[i]] = true;
				}
			}

			else {																						// 에러가 안났으니, 이 함수의 네트워크 쿼리가 성공함
                CommonFunc.DebugLOG("Error None.");														
				
				// A successful reply is filed under data.api_uri with its first character removed,
				// for example "/user/12/main" becomes "user/12/main". Callers read
				// parseTextList[type] and CheckTimeOut polls the same key, so api_uri has to match
				// the requested path character for character. Otherwise the indexer below adds a
				// separate entry and the caller's lookup under type fails.
				string callbackStatusKey = (string) tmpParseText["data"]["api_uri"];					// 콜백 메시지에 API KEY가 있으니, 대입함
				callbackStatusKey = callbackStatusKey.Substring(1);										// Api URI 데이터에 앞부분에 '/' 문자가 붙어서, 제거함
				
				parseTextList.Add( callbackStatusKey, tmpParseText );

				networkCallbackStatus[callbackStatusKey] = true;
			}
		}
		catch {
			// Reached when the node is null because the reply was not parsed, when data.api_uri
			// cannot be read so Substring fails, or when the Add above rejects a duplicate key.
			// The etc_21 message is flagged, and the node, possibly null, is filed under type for
			// the caller to find.
			GM.setNetworkError(true, StringManager.getString("etc_21"));							// 파싱하는데 오류가 발생, 연결이 중간에 끊어진 경우임
			parseTextList.Add( type, tmpParseText );
		}
	}


	// Template function for networkPOST
	protected IEnumerator networkPOST(string type) {
		// Starts from an empty dictionary, to which networkPOST adds the token unless the path is
		// login or join.
		Dictionary<string, string> tokenData = new Dictionary<string, string>();
		yield return StartCoroutine( networkPOST(type, tokenData) );
	}

	// Template function for networkPOST
	protected IEnumerator networkPOST(string type, Dictionary<string, string> networkPostValue) { 
		GM = this.GetComponent<GameManager>();		
		// Same rule as in networkGET: the Add throws if a flag for this path is still present from
		// an earlier POST that has not finished or timed out.
		networkCallbackStatus.Add(type, false);		

		// Login and join are the only paths sent without the session token. Every other POST gets
		// it added to the caller's own dictionary, so the caller sees a "token" key after the
		// call, and a dictionary that already holds "token" makes Add throw. Calls that build an
		// encryptedString do so before this point, so the token always travels as a plain form
		// field next to the encrypted data.
		if(type != "user/login" && type != "user/new") {
			networkPostValue.Add("token", token);
		}
		
		string networkURL = baseURL + type;
		List<string> networkCallList = new List<string>();
		
		// The flat list alternates key and value. For example, {email: a, password: b} becomes
		// [email, a, password, b], the array form passed to the plugin's Post call below.
		foreach( KeyValuePair<string, string> networkPostValueNode in networkPostValue ) {
			networkCallList.Add(networkPostValueNode.Key);
			networkCallList.Add(networkPostValueNode.Value);
		}
		
		// Format check for device OS version
		string[] sdkver = SystemInfo.operatingSystem.Split(' ');
		
		if(Application.platform == RuntimePlatform.Android) {
			if(type == "user/login" || type == "user/new") {
				networkURL = secureURL + type;	// POST를 보낼때는 URL에 SSL서버 주소를 추가함
				
				// The User-Agent uses the third space-separated token of
				// SystemInfo.operatingSystem. For an OS string such as "Android OS 4.4.2 / API-19"
				// that token is "4.4.2", giving "Android OS/<model>/4.4.2/0.1/1080x1920" on a
				// 1080x1920 screen. An OS string with fewer than three tokens makes sdkver[2]
				// throw.
				GM.androidHttpPostPlugin.CallStatic("AddHeaderData", "User-Agent", "Android OS/" + SystemInfo.deviceModel + "/" + sdkver[2] + "/0.1/" + Screen.width + "x" + Screen.height);
				GM.androidHttpPostPlugin.CallStatic("AddHeaderData", "Accept-Language", "ko-KR");
						
				// The API path is handed to the plugin as the last argument. Callback expects the
				// answer as "path^^json" and uses the path part as the key in its error branches.
				GM.androidHttpPostPlugin.CallStatic("Post", networkURL, networkCallList.ToArray(), type);
			}
			
			else {
				// Other POSTs on Android use the same WWW path as every other platform.
				yield return StartCoroutine( networkPostCallback( type, networkPostValue ) );
			}			
		}
		
		else {
			yield return StartCoroutine( networkPostCallback( type, networkPostValue ) );
		}

		yield return null;
	}

	
	protected IEnumerator networkPostCallback(string type, Dictionary<string, string> networkPostValue) {
		yield return null;
		
		WWWForm form = new WWWForm();
		Hashtable headers = new Hashtable();
		
		// Every entry becomes a form field, including token and encryptedString. With only text
		// fields, WWWForm encodes the body as application/x-www-form-urlencoded.
		foreach (KeyValuePair<string, string> post_arg in networkPostValue) {
			form.AddField(post_arg.Key, post_arg.Value);
		}
		
		// Starts from the form's own headers, which carry its Content-Type, and then sets
		// User-Agent and Accept-Language on top of them.
		headers = form.headers;
		
		// 테스트 서버의 네트워킹이 시간이 오래(약 1초정도 딜레이가 있음)걸릴 경우 서버 연결의 원활함을 위해 헤더에 U-A 및 L-A(OS 버전, 언어설정)의 
		// 헤더르를 강제로 추가함 (이유는 알 수 없지만 wWWForm의 asByteArray라는 함수가 오류를 내면서 헤더정보를 삭제시키기 때문에, 강제로 해줌);
		
		// Check User-Agent for Port 80
		if(Application.platform == RuntimePlatform.Android) {
			string[] sdkver = SystemInfo.operatingSystem.Split(' ');
			// Same User-Agent format and the same sdkver[2] reliance as the Android plugin path in
			// networkPOST.
			headers["User-Agent"] = "Android OS/" + SystemInfo.deviceModel + "/" + sdkver[2] + "/0.1/" + Screen.width + "x" + Screen.height;
		}
		
		else if(Application.platform == RuntimePlatform.IPhonePlayer) {
			// iOS always sends this fixed User-Agent text, whatever the actual device, OS version
			// or screen size.
			headers["User-Agent"] = "iPhone OS/iPhone3,3/5.1.1/0.91/320x480(2.0)";
		}
		
		// Accept-Language is fixed to ko-KR on every platform and for every server type chosen in
		// setServerType.
		headers["Accept-Language"] = "ko-KR";
		
		byte[] rawData = form.data;
		
		// POSTs go to secureURL plus the path, never to baseURL, so setServerType decides where
		// they go through its secureURL value alone.
		WWW www = new WWW(secureURL + type, rawData, headers);
		
		yield return StartCoroutine(WaitForRequest(www));
		
		JSONNode tmpParseText = null;
		
		if(!GM.getNetworkError()) {
				tmpParseText = JSON.Parse(www.text);
		}
		
		// Requests that carry encryptedString log only the path, so the reply text of login, join,
		// register and quest-result calls stays out of the debug log.
		if(networkPostValue.ContainsKey("encryptedString")) {
			CommonFunc.DebugLOG("Post callback(" + type + ")");
		}
		else {
			CommonFunc.DebugLOG("Post callback(" + type + ") : " + www.text);
		}

		// Same filing rules as networkGetCallback, with one difference: nothing sets
		// networkCallbackStatus[type] before parsing. If the catch below is reached, the flag
		// stays false and CheckTimeOut adds a timeout with etc_22 after 5 seconds, on top of the
		// etc_21 error set here.
		try {	
			if(tmpParseText["data"]["error"] != null) {
				GM.setNetworkError(true, (string) tmpParseText["data"]["error"]);
				parseTextList.Add( type, tmpParseText );

				List<string> keyList = new List<string>();
				foreach(KeyValuePair<string, bool> keyNode in networkCallbackStatus) {
					keyList.Add(keyNode.Key);
				}

				for(int i = 0; i < networkCallbackStatus.Count; i++) {
					networkCallbackStatus[keyList[i]] = true;
				}
			}

			else {
	            string callbackStatusKey = (string) tmpParseText["data"]["api_uri"];
				callbackStatusKey = callbackStatusKey.Substring(1);
				
				parseTextList.Add( callbackStatusKey, tmpParseText );

				networkCallbackStatus[callbackStatusKey] = true;
			}			
		}
		catch {
			GM.setNetworkError(true, StringManager.getString("etc_21"));
			parseTextList.Add( type, tmpParseText );
		}							
	}



	/// <summary>
	/// Receives answers from the Android plugin path in networkPOST. Parsing happens outside the
	/// try, so a string without "^^" throws at callbackList[1] before any flag is set. An error
	/// reply marks only its own path done, whereas the WWW callbacks mark every pending flag done.
	/// </summary>
	public void Callback(string callbackString) {
		JSONNode tmpParseText = null;
		// For example, "user/login^^{...}" splits into "user/login" and the JSON text. Only the
		// part between the first and second "^^" is parsed.
		string[] callbackList = callbackString.Split(new string[] { "^^" }, StringSplitOptions.None);

		tmpParseText = JSON.Parse(callbackList[1]);
		
		try {
			if(tmpParseText["data"]["error"] != null) { 												// Callback message check for Error code
				GM.setNetworkError(true, (string) tmpParseText["data"]["error"]);						//		SET error code_parsing
                parseTextList.Add( callbackList[0], tmpParseText );
				
                networkCallbackStatus[callbackList[0]] = true;
			}

			else  {																						
				string callbackStatusKey = (string) tmpParseText["data"]["api_uri"];					// 콜백 메시지에 API KEY가 있으니, 대입함
				callbackStatusKey = callbackStatusKey.Substring(1);										// Api URI 데이터에 앞부분에 '/' 문자가 붙어서, 제거함
				
				// As in the WWW callbacks, success is filed under api_uri without its leading
				// slash, so that key has to equal the path CheckTimeOut is polling.
				parseTextList.Add( callbackStatusKey, tmpParseText );

				networkCallbackStatus[callbackStatusKey] = true;
			}
		}
		catch {
			// The catch does not set the pending flag, so the CheckTimeOut for this path ends with
			// its timeout error after 5 seconds.
			GM.setNetworkError(true, StringManager.getString("etc_21"));							// 파싱하는데 오류가 발생, 연결이 중간에 끊어진 경우임
			parseTextList.Add( callbackList[0], tmpParseText );
		}		
	}


	#region TimeOut Check function
		// 타임아웃을 체크하는 함수 -- 이거 부를때 주의할 점은 type이 게임매니저에서 부르는 네트워크 함수와 동일하다면 
		// 이 함수가 타임아웃 이전에 반응을 하지 않을 경우 타임 아웃이 되버리는 경우가 발생할 수가 있음.
		// 만약 타입을 여러가지 받게 되었을 때는 networkCallbackStatus.Add() 도 수정해줘야 함.
		protected IEnumerator CheckTimeOut(string type) {
			#region Normal TimeOut check
			
			CommonFunc.DebugLOG("network Timeout Start");
			// Time.time and WaitForSeconds both follow Time.timeScale. The 5-second limit is
			// therefore counted in scaled game time, and with timeScale at 0 the wait never ends.
			float startTime = Time.time;
			// Polls every 0.1 seconds. WWW requests usually have their flag set already when this
			// starts, because networkGetFunc and networkPostFunc wait for the request coroutine
			// first. The Android plugin path for login and join is the case where this loop really
			// waits.
			while(true) {
				// 원샷 PLAY를 위해서는, 일단 네트워크 콜백을 받으면 다시 초기화 시켜주어야 하는데, 이때 타임아웃 체크를 하고 있으면
				// 카드리스트에 데이터를 다 받지 못했음에도 초기화를 합니다, 이를 방지 하기 위해 검사를 진행하는 코드를 추가함.
				if(networkCallbackStatus.ContainsKey(type) == true) {
					if(networkCallbackStatus[type] == true) {
						// Removing the flag is what lets the same path be requested again, since
						// networkGET and networkPOST Add it and throw on a leftover entry.
						networkCallbackStatus.Remove(type);
						CommonFunc.DebugLOG("network callback OK");
						break;
					}
					else {
						yield return new WaitForSeconds(0.1f);
					}
				}
				else {
					yield return new WaitForSeconds(0.1f);
				}
				
				// Checked after each wait, so about 50 polls of 0.1 seconds fit in before
				// startTime + 5 is passed. On timeout the flag is removed as well,
				// GM.networkTimeOUT is set, and etc_22 becomes the reported error.
				if(startTime + 5 < Time.time) {				// 타임아웃이 5초가 되면, 현재 실행중이던 콜백리스트를 삭제 시키고, Timeout error를 보냄
					CommonFunc.DebugLOG("network callback false");

					networkCallbackStatus.Remove(type);
					GM.networkTimeOUT = true;
					GM.setNetworkError(true, StringManager.getString("etc_22"));
					break;
				}
			}
			#endregion
			yield return null;
		}	
	#endregion

	// WWW서버 리퀘스트 발생
	protected IEnumerator WaitForRequest(WWW www) {
		yield return www;

		if(www.error == null) {
			
		}

		else {
			GM.setNetworkError(true, www.error);
		}
	}

	/// <summary>
	/// Parameterless GET; passes an empty dictionary to the overload below.
	/// </summary>
	public IEnumerator networkGetFunc(string API) {
        Dictionary<string, string> inputData = new Dictionary<string, string>();
		yield return StartCoroutine( networkGetFunc(API, inputData) );
	}

	/// <summary>
	/// Runs the GET and then CheckTimeOut on the same path. Callers read parseTextList[API] right
	/// after this returns, so API has to be exactly the api_uri the server echoes back, without its
	/// leading slash.
	/// </summary>
	public IEnumerator networkGetFunc(string API, Dictionary<string, string> inputData) {
		yield return StartCoroutine( networkGET(API, inputData) );		
		yield return StartCoroutine( CheckTimeOut(API) );			
	}

	/// <summary>
	/// Parameterless POST; networkPOST still adds the token to the empty dictionary unless the path
	/// is login or join.
	/// </summary>
	public IEnumerator networkPostFunc(string API) {
        Dictionary<string, string> inputData = new Dictionary<string, string>();
        yield return StartCoroutine( networkPostFunc(API, inputData) );
    }

	/// <summary>
	/// Same order as networkGetFunc: request first, then CheckTimeOut on the same path. inputData
	/// is changed on the way, because networkPOST adds the token to it.
	/// </summary>
	public IEnumerator networkPostFunc(string API, Dictionary<string, string> inputData) { 
		yield return StartCoroutine( networkPOST(API, inputData) );		
		yield return StartCoroutine( CheckTimeOut(API) );		
	}
	
	// -------------------------------------------------------------------------------------- 파싱함수 리스트
	// --- 유저정보 파싱 --- //
	private void parseUser(JSONNode parseData) {
		// Copies the user object from a login, join or main-frame reply into GM.GM.User. Numeric
		// fields go through int.Parse, which throws on a missing or non-numeric value such as
		// "null". These parsers run outside the callbacks' try blocks, so such a value ends the
		// calling coroutine partway through, with the fields before it already written.
		GM.GM.User.user_id					= int.Parse( (string) parseData["id"] );						// 유저ID(숫자) - ID부터 쿼리받아서 DB insert함
		GM.GM.User.level					= int.Parse( (string) parseData["level"] );						// 유저LV(숫자)
		GM.GM.User.exp						= int.Parse( (string) parseData["exp"] );						// 경험치(숫자)
		GM.GM.User.nextExp					= int.Parse( (string) parseData["next_exp"] );					// 다음레벨까지 경험치(숫자)
		GM.GM.User.ap						= int.Parse( (string) parseData["action_point"] );				// 보유 AP(숫자) - 행동력
		GM.GM.User.sc						= int.Parse( (string) parseData["scouting_point"] );			// 보유 SC(숫자) - 스카우트 포인트
		GM.GM.User.maxap					= int.Parse( (string) parseData["max_action_point"] );			// 최대 AP(숫자)
		GM.GM.User.maxsc					= int.Parse( (string) parseData["max_scouting_point"] );		// 최대 SC(숫자)
		GM.GM.User.gold						= int.Parse( (string) parseData["gold"] );						// 보유 GOLD(숫자)
		GM.GM.User.amusement_coin			= int.Parse( (string) parseData["amusement_coin"] );			// 보유 오락실 코인 수(숫자)
		GM.GM.User.name						= (string) parseData["name"];									// 유저명(문자) 
		GM.GM.User.office_description		= (string) parseData["office_description"];						// 캐치프레이즈(문자) - 어떤 캐릭터 좋아한다, 어떤 장르 음악 좋아한다...이런 플스그치로 써야함.
		GM.GM.User.user_ranking				= int.Parse( (string) parseData["user_ranking"] );				// 유저 랭킹 LV 
		GM.GM.User.activity_point			= int.Parse( (string) parseData["activity_point"] );			// 유저 활동점수(숫자) -> 클라에서 활동점수 쓸일 전혀 없음 , 다른 레벨이 코인 얼마나 줄 지 서버에서 계산함.
		GM.GM.User.secretary_card			= int.Parse( (string) parseData["secretary_card_id"] );			// 비서 카드 ID(숫자)
		
		// A negative secretary card id is stored as 0.
		if(GM.GM.User.secretary_card < 0) {
			GM.GM.User.secretary_card = 0;
		}

		GM.GM.User.follower_count			= int.Parse( (string) parseData["follower_count"] );			// 따라옴 수(숫자) - 나를 팔로우한 유저 수
		GM.GM.User.following_count			= int.Parse( (string) parseData["following_count"] );			// 친구 수(숫자) - 이거랑 친구 리스트에 나오는 거랑 달라서 헷갈리게 됨, 팔로우 한 유저 수임
		GM.GM.User.max_friend_number		= int.Parse( (string) parseData["max_friend_number"] );			// 최대 친구 수(숫자)
		GM.GM.User.friend_number			= int.Parse( (string) parseData["friend_number"] );				// 친구 수(숫자) - 서로가 팔로우 하고 있는 상태, 즉 진짜 친구 수
		GM.GM.User.representative_card		= int.Parse( (string) parseData["representative_card"] );		// 대표카드(숫자) - 카드 ID 숫자로 
		GM.GM.User.representative_unit		= int.Parse( (string) parseData["representative_unit"] );		// 현재 선택중인 유닛(숫자)
		GM.GM.User.card_count				= int.Parse( (string) parseData["card_count"] );				// 보유 카드 수(숫자)
		GM.GM.User.max_card_count			= int.Parse( (string) parseData["max_card_count"] );			// 카드 최대소유 수(숫자)

		// The month is read as text so that the literal "null" can be told apart from a number. In
		// that case neither birthday field is touched, and both keep whatever they held before
		// this parse.
		string checkNull = (string) parseData["birth_month"];
		
		// birth month과 일의 숫자 파싱값이 유효하지 않을 때 0으로 셋팅됩니다, 이 값을 가지고 0이 바온지 아닌지 파악하면 됨.
		if(checkNull != "null") {
			if( !int.TryParse((string) parseData["birth_month"], out GM.GM.User.birth_month) ) {
				GM.GM.User.birth_month = 0;
			}

			if( !int.TryParse((string) parseData["birth_day"], out GM.GM.User.birth_day) ) {
				GM.GM.User.birth_day = 0;
			}		
		}

		// Buffs and units are replaced as whole lists from the same reply. The selected unit is
		// reset to the representative unit, which drops any selection made earlier in the session.
		GM.GM.BuffList = parseBuffList( parseData["buff"] );											// 버프 리스트
		GM.GM.UnitList = parseUnitList( parseData["unit"] );											// 유닛 리스트
		GM.GM.Gamedata.now_select_unit = GM.GM.User.representative_unit;								// 선택된 유닛을 대표 유닛으로 변경
	}

	// --- 유저 포인트 파싱 --- //
	private void parseUserPoint(JSONNode parseData) {
		// Covers the counters and card limits of parseUser but not id, name, catchphrase,
		// birthdays, buffs or units, and it does not reset the selected unit. The same int.Parse
		// rules apply.
		GM.GM.User.level				= int.Parse( (string) parseData["level"] );						// 유저LV(숫자)
		GM.GM.User.exp					= int.Parse( (string) parseData["exp"] );						// 경험치(숫자)
		GM.GM.User.nextExp				= int.Parse( (string) parseData["next_exp"] );					// 다음레벨까지 경험치(숫자)
		GM.GM.User.ap					= int.Parse( (string) parseData["action_point"] );				// 보유 AP(숫자) - 행동력
		GM.GM.User.sc					= int.Parse( (string) parseData["scouting_point"] );			// 보유 SC(숫자) - 스카우트 포인트
		GM.GM.User.maxap				= int.Parse( (string) parseData["max_action_point"] );			// 최대 AP(숫자)
		GM.GM.User.maxsc				= int.Parse( (string) parseData["max_scouting_point"] );		// 최대 SC(숫자)
		GM.GM.User.gold					= int.Parse( (string) parseData["gold"] );						// 보유 GOLD(숫자)
		GM.GM.User.amusement_coin		= int.Parse( (string) parseData["amusement_coin"] );			// 보유 오락실 코인 수(숫자)
		GM.GM.User.user_ranking			= int.Parse( (string) parseData["user_ranking"] );				// 유저 랭킹 LV 
		GM.GM.User.activity_point		= int.Parse( (string) parseData["activity_point"] );			// 유저 활동점수(숫자) -> 클라에서 활동점수 쓸일 전혀 없음 , 다른 레벨이 코인 얼마나 줄 지 서버에서 계산함.
		GM.GM.User.secretary_card		= int.Parse( (string) parseData["secretary_card_id"] );			// 비서 카드 ID(숫자)

		if(GM.GM.User.secretary_card < 0) {
			GM.GM.User.secretary_card = 0;
		}

		GM.GM.User.follower_count			= int.Parse( (string) parseData["follower_count"] );		// 따라옴 수(숫자) - 나를 팔로우한 유저 수
		GM.GM.User.following_count			= int.Parse( (string) parseData["following_count"] );		// 친구 수(숫자) - 이거랑 친구 리스트에 나오는 거랑 달라서 헷갈리게 됨, 팔로우 한 유저 수임
		GM.GM.User.max_friend_number		= int.Parse( (string) parseData["max_friend_number"] );		// 최대 친구 수(숫자)
		GM.GM.User.friend_number			= int.Parse( (string) parseData["friend_number"] );			// 친구 수(숫자) - 서로가 팔로우 하고 있는 상태, 즉 진짜 친구 수
		GM.GM.User.card_count				= int.Parse( (string) parseData["card_count"] );			// 보유 카드 수(숫자)
		GM.GM.User.max_card_count			= int.Parse( (string) parseData["max_card_count"] );		// 카드 최대소유 수(숫자)
		GM.GM.User.representative_card		= int.Parse( (string) parseData["representative_card"] );	// 대표카드(숫자) - 카드 ID 숫자로 
		GM.GM.User.representative_unit		= int.Parse( (string) parseData["representative_unit"] );	// 현재 선택중인 유닛(숫자)
	}

	// --- 카드데이터 파싱 --- //
	private Constains.cardStruct parseCardStruct(JSONNode cardData) {
		// Three shapes share this parser and are checked in this order. An entry with error gives
		// card_id 0. An entry with item_id gives card_id 1, with id set to the item id. Anything
		// else is read as a full card. So card_id 0 and 1 serve as markers, not real card ids.
		if(cardData["error"] != null) {																// 에러가 있을 때는, 카드의 아이디를 0으로 해준다.
			Constains.cardStruct cardNode = new Constains.cardStruct();
			cardNode.card_id = 0;																	// 히스토리에 데이터가 들어왔을 때 null이 되는 것을 방지하기 위해,
			return cardNode;																		// card_id를 0으로 주어서 card_id 값 유무로 에러인지 확인함.
		}

		if(cardData["item_id"] != null) {
			Constains.cardStruct cardNode = new Constains.cardStruct();
			cardNode.card_id = 1;																	// 스카웃 아이템 사용 시, 1로 대입하여 특이 카드 여부를 따짐.
			cardNode.id = int.Parse( (string) cardData["item_id"] );
		
			return cardNode;
		}

		Constains.cardStruct cardNode2;
		cardNode2 = new Constains.cardStruct();	
		
		cardNode2.id				= int.Parse( (string) cardData["id"] ); 							// [int] 유저카드ID
		cardNode2.user_id 			= int.Parse( (string) cardData["user_id"] ); 						// [int] 유저ID
		cardNode2.card_id 			= int.Parse( (string) cardData["card_id"] ); 						// [int] 카드ID
		cardNode2.character_id 		= int.Parse( (string) cardData["character_id"] ); 					// [int] 캐릭터ID
		// character_name here, and birth_month and birth_day below, come from GM.GM.characterList,
		// matched by character_id as text. The character list filled at login therefore has to be
		// loaded before any card is parsed. The birthday strings it holds are turned into numbers
		// with int.Parse.
		cardNode2.character_name 	= GM.GM.characterList.Find(x => x.character_id == cardNode2.character_id.ToString()).name;

		cardNode2.costume 			= bool.Parse( (string) cardData["costume"] ); 						// [bool] 코스튬여부
		cardNode2.secretary 		= bool.Parse( (string) cardData["secretary"] ); 					// [bool] 비서
		cardNode2.type 				= (string) cardData["type"]; 										// [string] 카드타입
		cardNode2.card_description 	= (string) cardData["card_description"]; 							// [string] 카드이름(해당 카드의 회상 에피소드 이름이기도 함)
		cardNode2.level 			= int.Parse( (string) cardData["level"] ); 							// [int] 레벨
		cardNode2.exp 				= int.Parse( (string) cardData["exp"] ); 							// [int] 경험치
		cardNode2.nextExp 			= int.Parse( (string) cardData["next_exp"] ); 						// [int] 다음레벨 경험치
		cardNode2.mental 			= int.Parse( (string) cardData["mental"] ); 
        cardNode2.cost 				= int.Parse( (string) cardData["ap_cost"] ); 						// [int] 강화할 때 필요한 코스트
		cardNode2.tier 				= int.Parse( (string) cardData["tier"] ); 							// [int] 티어
		cardNode2.tier_point 		= int.Parse( (string) cardData["tier_point"] ); 					// [int] 티어 포인트
		cardNode2.tier_lower_bound 	= int.Parse( (string) cardData["tier_lower_bound"] ); 				// [int] 티어 포인트 최소 범위
		cardNode2.tier_upper_bound 	= int.Parse( (string) cardData["tier_upper_bound"] ); 				// [int] 티어 포인트 최대 범위
		cardNode2.is_special 		= bool.Parse( (string) cardData["is_special"] ); 					// [bool] 특이도
		cardNode2.talent 			= int.Parse( (string) cardData["technic"] ); 						// [int] 테크닉
		cardNode2.visual 			= int.Parse( (string) cardData["visual"] ); 						// [int] 비주얼
		cardNode2.passion 			= int.Parse( (string) cardData["passion"] ); 						// [int] 패션
		
		cardNode2.skill_sub 		= (string) cardData["skill_sub"]; 									// [string] 서브 스킬
		cardNode2.skill_battle 		= (string) cardData["skill_battle"];								// [string] 배틀스킬
		cardNode2.skill_name 		= (string) cardData["skill_name"]; 									// [string] 스킬 명칭
		cardNode2.skill_description = (string) cardData["skill_description"]; 							// [string] 스킬 설명
		cardNode2.l2d 				= bool.Parse( (string) cardData["l2d"] ); 							// [bool] l2d좀비 여부
		cardNode2.firstScout 		= bool.Parse( (string) cardData["first_scout"] ); 					// [bool] 신규스카웃 여부
		cardNode2.firstEvolve 		= bool.Parse( (string) cardData["first_evolve"] ); 					// [bool] 신규진화 여부
		cardNode2.birth_month 		= int.Parse(GM.GM.characterList.Find(x => x.character_id == cardNode2.character_id.ToString()).birth_month);
		cardNode2.birth_day 		= int.Parse(GM.GM.characterList.Find(x => x.character_id == cardNode2.character_id.ToString()).birth_day);
		cardNode2.rarity 			= (string) cardData["rarity"];

		return cardNode2;
	}
	
	// -- 유닛리스트 파싱 -- //
	private Dictionary<int, Constains.unitStruct> parseUnitList(JSONNode parseUnitData) {
		// Builds a dictionary keyed by unit_id, so a reply that lists the same unit_id twice makes
		// Add throw. Every unit gets memberList keys 1, 2 and 3 holding member_1 to member_3, and
		// networkPostMakeUnit reads them back by the same keys.
		Dictionary<int, Constains.unitStruct> returnvalue = new Dictionary<int, Constains.unitStruct>();
		
		for(int i = 0; i < parseUnitData.Count; i++) {
			Constains.unitStruct cardNode;			
			cardNode = new Constains.unitStruct();

			cardNode.user_id					= int.Parse( (string) parseUnitData[i]["user_id"] );				// [int] 유저ID(미사용)
			cardNode.unit_id					= int.Parse( (string) parseUnitData[i]["unit_id"] );				// [int] 유닛ID
			cardNode.unit_pos					= int.Parse( (string) parseUnitData[i]["number"] );					// [int] 유닛포지션
			cardNode.unit_rank					= int.Parse( (string) parseUnitData[i]["unit_ranking"] );			// [int] 유닛랭킹
			cardNode.popularity					= int.Parse( (string) parseUnitData[i]["popularity"] );				// [int] 인기도
			cardNode.leader_id					= int.Parse( (string) parseUnitData[i]["leader_id"] );				// [int] 리더ID
			cardNode.memberList					= new Dictionary<int, int>();										// [dict] 멤버들(1~3) - 아이디
			
			int membase1 						= int.Parse( (string) parseUnitData[i]["member_1"] );
			int membase2 						= int.Parse( (string) parseUnitData[i]["member_2"] );
			int membase3 						= int.Parse( (string) parseUnitData[i]["member_3"] );

			cardNode.memberList.Add(1, membase1);
			cardNode.memberList.Add(2, membase2);
			cardNode.memberList.Add(3, membase3);

			cardNode.name						= (string) parseUnitData[i]["unit_description"];					// [string] 유닛명(개발 때문에 한글명임, 미사용)
			cardNode.level						= int.Parse( (string) parseUnitData[i]["level"] );					// [int] 유닛레벨 
			cardNode.exp						= int.Parse( (string) parseUnitData[i]["exp"] );					// [int] 유닛경험치
			cardNode.nextExp					= int.Parse( (string) parseUnitData[i]["next_exp"] );				// [int] 유닛다음레벨업경험치
			cardNode.usable 					= (string) parseUnitData[i]["usable"];								// [string] 유닛의 유무 프린트
			
			returnvalue.Add(int.Parse((string)parseUnitData[i]["unit_id"]), cardNode);
		}
		
		return returnvalue;
	}

	// -- 유닛에 들어있는 유닛 카드 파싱 -- //
	private Constains.unitStruct parseUnitStruct(JSONNode parseUnitData) {
		// Single-unit version of the loop body in parseUnitList, used for the unit_after object of
		// the three quest-result calls; parseStageData repeats the same field list inline for its
		// unit.
		Constains.unitStruct cardNode;			
		cardNode = new Constains.unitStruct();

		cardNode.user_id					= int.Parse( (string) parseUnitData["user_id"] );					// [int] 유저ID(미사용)
		cardNode.unit_id					= int.Parse( (string) parseUnitData["unit_id"] );					// [int] 유닛ID
		cardNode.unit_pos					= int.Parse( (string) parseUnitData["number"] );					// [int] 유닛포지션
		cardNode.unit_rank					= int.Parse( (string) parseUnitData["unit_ranking"] );				// [int] 유닛랭킹
		cardNode.popularity					= int.Parse( (string) parseUnitData["popularity"] );				// [int] 인기도
		cardNode.leader_id					= int.Parse( (string) parseUnitData["leader_id"] );					// [int] 리더ID
		cardNode.memberList					= new Dictionary<int, int>();										// [dict] 멤버들(1~3) - 아이디
		
		int membase1 						= int.Parse( (string) parseUnitData["member_1"] );
		int membase2 						= int.Parse( (string) parseUnitData["member_2"] );
		int membase3 						= int.Parse( (string) parseUnitData["member_3"] );

		cardNode.memberList.Add(1, membase1);
		cardNode.memberList.Add(2, membase2);
		cardNode.memberList.Add(3, membase3);

		cardNode.name						= (string) parseUnitData["unit_description"];						// [string] 유닛명(개발 때문에 한글명임, 미사용)
		cardNode.level						= int.Parse( (string) parseUnitData["level"] );						// [int] 유닛레벨 
		cardNode.exp						= int.Parse( (string) parseUnitData["exp"] );						// [int] 유닛경험치
		cardNode.nextExp					= int.Parse( (string) parseUnitData["next_exp"] );					// [int] 유닛다음레벨업경험치
		cardNode.usable 					= (string) parseUnitData["usable"];									// [string] 유닛의 유무 프린트
		
		return cardNode;
	}	
	
	// --- 업적리스트 파싱 (main 함수) ---//
	private List<Constains.achievementStruct> parseArchievementList(JSONNode parseText) {
        List<Constains.achievementStruct> tmpRtnList = new List<Constains.achievementStruct>();

		for(int i = 0; i < parseText.Count; i++) {
			Constains.achievementStruct archieveNode;
			archieveNode = new Constains.achievementStruct();

			// Category is upper-cased. In the description, each backslash followed by n, two
			// characters in the server text, becomes a real line break.
			archieveNode.code 			= (string) parseText[i]["code"];
			archieveNode.achieve_id 	= int.Parse( (string) parseText[i]["achievement_id"] );
			archieveNode.category 		= (string) parseText[i]["category"];
			archieveNode.category		= archieveNode.category.ToUpper();
			archieveNode.name 			= (string) parseText[i]["name"];
			
			archieveNode.description 	= (string) parseText[i]["description"];
			if(archieveNode.description != null) {	// Check Enter
				archieveNode.description = archieveNode.description.Replace("\\n", "\n");
			}
			
			archieveNode.reward_type 	= (string) parseText[i]["reward_type"];
			archieveNode.reward 		= int.Parse( (string) parseText[i]["reward"] );
			
			// item_id is read only for reward_type "IT"; for every other reward type it keeps its
			// default.
			if(archieveNode.reward_type == "IT") {
				archieveNode.item_id 	= int.Parse( (string) parseText[i]["item_id"] );
			}

			// goal and qty are floats. received becomes isClear through bool.Parse, which accepts
			// true or false in any letter case and throws on anything else, such as "1".
			archieveNode.targetPoint 	= float.Parse( (string) parseText[i]["goal"] );
			archieveNode.userPoint 		= float.Parse( (string) parseText[i]["qty"] );
			archieveNode.isClear 		= bool.Parse( (string) parseText[i]["received"] );

			tmpRtnList.Add(archieveNode);
		}
		
		return tmpRtnList;
	}
	
 	// --- 아이템 조회 시 파싱 함수 --- //
	private List<Constains.itemStruct> parseItemList(JSONNode itemData) {
		List<Constains.itemStruct> tmpItemList = new List<Constains.itemStruct>();
		
		for(int i = 0; i < itemData.Count; i++) {
			Constains.itemStruct tmpItemStruct;
			tmpItemStruct = new Constains.itemStruct();

			// Read from the user's own item list; description goes to itemDesc and etc to
			// itemDesc2.
			tmpItemStruct.item_id 			= int.Parse((string) itemData[i]["item_id"]);
			tmpItemStruct.user_id 			= int.Parse((string) itemData[i]["user_id"]);
			tmpItemStruct.itemDesc			= (string) itemData[i]["description"];
			tmpItemStruct.itemName			= (string) itemData[i]["item_name"];
			tmpItemStruct.itemDesc2			= (string) itemData[i]["etc"];
			tmpItemStruct.type				= (string) itemData[i]["type"];
			tmpItemStruct.effect			= (string) itemData[i]["effect"];
			tmpItemStruct.quantity			= int.Parse((string) itemData[i]["quantity"]);

			// Items of type "MA" get a fixed album_ability text here instead of a value from the
			// server; other types leave it unset.
			if(tmpItemStruct.type == "MA") {
				tmpItemStruct.album_ability	= "TALENT + 5%";
			}
			
			tmpItemList.Add(tmpItemStruct);
		}	

		return tmpItemList;
	}

	// --- 아이템 상점 조회 시 파싱 함수 ---
	private List<Constains.itemStruct> parseItemShopList(JSONNode itemData) {
		List<Constains.itemStruct> tmpItemList = new List<Constains.itemStruct>();
		
		for(int i = 0; i < itemData.Count; i++) {
			Constains.itemStruct tmpItemStruct;
			tmpItemStruct = new Constains.itemStruct();

			tmpItemStruct.item_id 			= int.Parse((string) itemData[i]["item_id"]);
			tmpItemStruct.user_id 			= int.Parse((string) itemData[i]["user_id"]);
			tmpItemStruct.shop_item_id		= int.Parse((string) itemData[i]["shop_item_id"]);
			tmpItemStruct.itemName			= (string) itemData[i]["item_name"];
			tmpItemStruct.itemDesc			= (string) itemData[i]["description"];
			tmpItemStruct.itemDesc2			= (string) itemData[i]["description2"];
			tmpItemStruct.type				= (string) itemData[i]["type"];
			tmpItemStruct.price_type		= (string) itemData[i]["price_type"];
			tmpItemStruct.album_ability		= (string) itemData[i]["album_ability"];
			// cover_price is stored as given; what it does to a card is decided elsewhere.
			tmpItemStruct.cover_price		= int.Parse((string) itemData[i]["cover_price"]);    // 이 가격만큼 더하면, 대상 카드의 커버율 10씩 오름.
			
			// The price goes into one of three fields chosen by price_type: "GD" fills price_gold,
			// "AC" fills price_cash, and any other code fills price_etc. For example, price_type
			// "AC" with price "300" sets price_cash to 300 and leaves the other two at their
			// defaults.
			if(tmpItemStruct.price_type == "GD") {
				tmpItemStruct.price_gold	= int.Parse((string) itemData[i]["price"]);
			} else if(tmpItemStruct.price_type == "AC") {
				tmpItemStruct.price_cash	= int.Parse((string) itemData[i]["price"]);
			} else {
				tmpItemStruct.price_etc		= int.Parse((string) itemData[i]["price"]);
			}

			tmpItemStruct.quantity			= int.Parse((string) itemData[i]["quantity"]);
			tmpItemStruct.bonus				= int.Parse((string) itemData[i]["bonus"]);
			tmpItemStruct.activity_score	= int.Parse((string) itemData[i]["activity_score"]);
			tmpItemStruct.onDiscount		= bool.Parse((string) itemData[i]["on_discount"]);
			tmpItemStruct.onShop			= bool.Parse((string) itemData[i]["shop"]);
			
			tmpItemList.Add(tmpItemStruct);
		}	

		return tmpItemList;
	}

	// -- 이벤트 상점 조회 시 파싱 함수--
	private void parseEventShop(JSONNode inputData) {
		Constains.eventShopStruct eventShopStruct = new Constains.eventShopStruct();

		// Builds the event shop from e_id, title, description and its item_list and replaces
		// GM.GM.eventShop. networkPostEventItemPurchase later builds its path from this id, so
		// this has to run first.
		eventShopStruct.id					= int.Parse((string) inputData["e_id"]);
		eventShopStruct.title				= (string) inputData["title"];
		eventShopStruct.description			= (string) inputData["description"];
		if(eventShopStruct.description != null) {	// Check Enter
			eventShopStruct.description = eventShopStruct.description.Replace("\\n", "\n");
		}

		List<Constains.eventItemStruct> eventItemList = new List<Constains.eventItemStruct>();

		for(int i = 0; i < inputData["item_list"].Count; i++) {
			Constains.eventItemStruct eventItemStruct = new Constains.eventItemStruct();

			// Each item_list entry becomes one eventItemStruct; target and quantity are int.Parsed
			// and special uses bool.Parse.
			eventItemStruct.id				= int.Parse((string) inputData["item_list"][i]["e_list_id"]);
			eventItemStruct.name			= (string) inputData["item_list"][i]["name"];
			eventItemStruct.desc			= (string) inputData["item_list"][i]["e_list_description"];
			eventItemStruct.desc2			= (string) inputData["item_list"][i]["e_list_description2"];
			eventItemStruct.type			= (string) inputData["item_list"][i]["target_type"];
			eventItemStruct.target			= int.Parse((string) inputData["item_list"][i]["target"]);
			eventItemStruct.quantity		= int.Parse((string) inputData["item_list"][i]["quantity"]);
			eventItemStruct.price_type		= (string) inputData["item_list"][i]["price_type"];
			eventItemStruct.price			= int.Parse((string) inputData["item_list"][i]["price"]);
			eventItemStruct.special			= bool.Parse((string) inputData["item_list"][i]["special"]);

			eventItemList.Add(eventItemStruct);
		}

		eventShopStruct.shopitems			= eventItemList;

		GM.GM.eventShop						= eventShopStruct;
	}

	// --- 친구 리스트 조회 시 파싱 함수 --- //
	private List<Constains.friendStruct> parseFriendList(JSONNode parseText) {
		List<Constains.friendStruct> tmpRtnList = new List<Constains.friendStruct>();
		
		for(int i = 0; i < parseText.Count; i++) {
			Constains.friendStruct friendNode;
			friendNode = new Constains.friendStruct();

			// friends_each_other is true only for the exact text "1"; anything else, including
			// "true", gives false.
			string tmpEach = (string) parseText[i]["friends_each_other"];
			
			if(tmpEach == "1") {
				friendNode.friends_each_other = true;
			} else {
				friendNode.friends_each_other = false;
			}

            friendNode.id = (string)parseText[i]["id"];
            // level and user_ranking use TryParse, so a bad value becomes 0 instead of throwing.
            // last_login_time below uses long.Parse and does throw on a bad value.
            int.TryParse((string)parseText[i]["level"], out friendNode.level);
            friendNode.name = (string)parseText[i]["name"];
			int.TryParse((string) parseText[i]["user_ranking"], out friendNode.user_ranking);
			friendNode.representative_card	= (string) parseText[i]["representative_card"];
			friendNode.description = (string)parseText[i]["office_description"];
			friendNode.last_login_time = long.Parse((string)parseText[i]["last_login_time"]);

			tmpRtnList.Add(friendNode);
		}
		
		return tmpRtnList;
	}


	private List<Constains.BuffInformationStruct> parseBuffList(JSONNode parseText) {
		List<Constains.BuffInformationStruct> tmpRtnList = new List<Constains.BuffInformationStruct>();
		
		for(int i = 0; i < parseText.Count; i++) {
			Constains.BuffInformationStruct buffNode = new Constains.BuffInformationStruct();

			// Reads the buff array of the user object. level_limit and end_time are required, and
			// end_time is a long like the other time fields.
			buffNode.code = (string) parseText[i]["code"];
			buffNode.name = (string) parseText[i]["name"];
			buffNode.desc = (string) parseText[i]["desc"];
			buffNode.level_limit = int.Parse((string) parseText[i]["level_limit"]);
			buffNode.end_time = long.Parse((string) parseText[i]["end_time"]);
			
			tmpRtnList.Add(buffNode);
		}
		
		return tmpRtnList;
	}


	// -- 출석부 파싱 -- //
	private Constains.AttendenceInformationStruct parseAttendenceStruct(JSONNode parseText) {
		Constains.AttendenceInformationStruct attendNode = new Constains.AttendenceInformationStruct();

		// Reads one attendance entry. networkPostLogin calls this for each element of
		// attendance_book and once more for the current attendance object.
		attendNode.year			= int.Parse((string) parseText["year"]);					// 유저의 출석부 연도
		attendNode.month		= int.Parse((string) parseText["month"]);					// 유저의 출석부 월
		attendNode.count 		= int.Parse((string) parseText["count"]);					// 유저의 출석 횟수
		attendNode.gift			= bool.Parse((string) parseText["gift"]);					// 보상 여부
		attendNode.reward_type 	= (string) parseText["reward_type"];						// 보상 타입(CR)
		attendNode.reward		= int.Parse((string) parseText["reward"]);					// 보상량
		attendNode.stamp		= bool.Parse((string) parseText["stamp"]);					// 해당 출석부에 유저의 도장 찍은 유무
		
		return attendNode;
	}

	// -- 캐릭터 파싱(InGameManager에서 쓰임) -- //
	// 전에도 얘기했었지만, 호출하는게 비효율 적이라서, 현재 GM의 캐릭터 리스트를 한번 접속 후, 한번만 불러오도록
	private List<Constains.characterStruct> parseCharacterList(JSONNode parseText) {
		List<Constains.characterStruct> tmpRtnList = new List<Constains.characterStruct>();
		
		for(int i = 0; i < parseText.Count; i++) {
			Constains.characterStruct characterNode = new Constains.characterStruct();
			
			characterNode.character_id	= (string) parseText[i]["id"];
			characterNode.name			= (string) parseText[i]["name"];		// Line1
			characterNode.height		= (string) parseText[i]["height"];		// Line2
			characterNode.three_size	= (string) parseText[i]["three_size"];	// Line3
			characterNode.hometown		= (string) parseText[i]["hometown"];	// Line4
			characterNode.age			= (string) parseText[i]["age"];			// Line5
			characterNode.blood_type	= (string) parseText[i]["blood_type"];	// Line6
			characterNode.artist		= (string) parseText[i]["artist"];		// Line7
			characterNode.cv			= (string) parseText[i]["cv"];			// Line8

			characterNode.description	= (string) parseText[i]["character_description"];
			// card_birthday is read as month/day text. For example, "3/14" gives birth_month "3"
			// and birth_day "14", both kept as strings here and int.Parsed later by
			// parseCardStruct and parseCollectionList. A value without "/" makes tmpParse[1]
			// throw.
			string tmpstring			= (string) parseText[i]["card_birthday"];
			
			string[] tmpParse = tmpstring.Split('/'); 
			characterNode.birth_month = tmpParse[0];
			characterNode.birth_day = tmpParse[1];
			
			tmpRtnList.Add(characterNode);
		}
		
		return tmpRtnList;
	}

	// -- 캐릭터의 그림자 나무 리스트들을 파싱 -- //
	private List<Constains.cardtreeStruct> parseCardTreeList(JSONNode parseText) {
		List<Constains.cardtreeStruct> tmpRtnList = new List<Constains.cardtreeStruct>();
		
		for(int i = 0; i < parseText.Count; i++) {
			Constains.cardtreeStruct cardtreeNode = new Constains.cardtreeStruct();
			
			// y is kept as text in posY. level_lower_bound, l2d and voice are parsed, so those
			// three fields have to be present in every tree entry.
			cardtreeNode.character_id			= (string) parseText[i]["character_id"];
			cardtreeNode.card_id 				= (string) parseText[i]["card_id"];
			cardtreeNode.parent_id 				= (string) parseText[i]["parent_id"];
			cardtreeNode.posY 					= (string) parseText[i]["y"];
			cardtreeNode.type 					= (string) parseText[i]["type"];
			cardtreeNode.level_lower_bound 		= int.Parse((string) parseText[i]["level_lower_bound"]);
			cardtreeNode.l2d					= bool.Parse((string) parseText[i]["l2d"]);
			cardtreeNode.voice 					= bool.Parse((string) parseText[i]["voice"]);
			
			tmpRtnList.Add(cardtreeNode);
		}
		
		return tmpRtnList;
	}

	// -- 이벤트 진행 정보 알람 파싱 함수 -- //
	private void parseEventProgress(JSONNode parseData) {
		// Sets the auction, item-event and vote in-progress flags from the main-frame event object
		// with bool.Parse.
		GM.GM.Gamedata.isAuctionInProgress	= bool.Parse((string) parseData["auction_in_progress"]);
		GM.GM.Gamedata.isItemEventInProgress= bool.Parse((string) parseData["item_shop_event_in_progress"]);
		GM.GM.Gamedata.isVoteInProgress		= bool.Parse((string) parseData["vote_in_progress"]);
	}

	// -- 오락실 코인 정보 파싱 함수 -- //
	private void parseAmusementCoinData(JSONNode parseData) {
		// 실제 화폐 단위의 가격과 보너스가 서버에서 매번 불러와지기 때문에, 이 값을 받아서 조정함
		GM.ac_list = new List<Constains.AmusementCoin_Struct>();
		
		// Rebuilds GM.ac_list from scratch with one entry per element of the array.
		for(int i = 0; i < parseData.Count; i++) {
			Constains.AmusementCoin_Struct ac_struct = new Constains.AmusementCoin_Struct();
			// ToString keeps the JSON quotes around the value, which other lines strip with
			// Replace, so the stored code includes the quote characters. The Contains test below
			// still matches because it looks for a substring.
			ac_struct.code = parseData[i]["code"].ToString().ToLower();
			ac_struct.description = (string) parseData[i]["description"];
			ac_struct.cost = int.Parse((string) parseData[i]["amusement_cost"]);
			ac_struct.bonus = int.Parse((string) parseData[i]["bonus"]);
			
			GM.ac_list.Add(ac_struct);
		}
		
		// Only codes containing "acj0" are copied into the static price tables, in ascending cost
		// order. For example, costs 1200, 300 and 600 land as cashAmount[0]=300, [1]=600 and
		// [2]=1200, with each bonus in the same slot. Both static arrays need at least as many
		// slots as there are matching codes.
		List<Constains.AmusementCoin_Struct> tmpList = GM.ac_list.FindAll(x => x.code.Contains("acj0")); // 정렬 -- 가격이 낮은 오락실 코인 순으로 정렬
		tmpList.Sort(delegate(Constains.AmusementCoin_Struct ac1, Constains.AmusementCoin_Struct ac2) { return ac1.cost.CompareTo(ac2.cost); } );
		
		for(int i = 0; i < tmpList.Count; i++) {
			Constains.cashAmount[i] = tmpList[i].cost;
			Constains.cashBonus[i] = tmpList[i].bonus;
		}
	}

	// -- 합성 결과 파싱 리스트 함수 -- //
	private void parseComposeResult(JSONNode parseData) {
		// Replaces GM.GM.composeResultList, one entry per material, and sorts it by number
		// ascending at the end.
		GM.GM.composeResultList = new List<Constains.composeResultStruct>();
		
		for(int i = 0; i < parseData.Count; i++) {
			Constains.composeResultStruct composestruct = new Constains.composeResultStruct();
			
			composestruct.number				= int.Parse((string) parseData[i]["number"]);
			composestruct.exp_up				= int.Parse((string) parseData[i]["exp_up"]);
			composestruct.cost 					= int.Parse((string) parseData[i]["cost"]);
			composestruct.tier_point 			= int.Parse((string) parseData[i]["tier_point"]);
			
			// 모종의 이유로 부울값은 string으로 들어온다.(원인 불명) //
            // jsonobject로 들어온 값을 파싱할 때는, 파싱된 객체를 ( (string) jsonNode ) 로 캐스팅 해준다.

			composestruct.level_up_f 			= bool.Parse((string) parseData[i]["level_up_f"]);
			composestruct.breakLimit 			= bool.Parse((string) parseData[i]["breakLimit"]);
			composestruct.breakLimit_success 	= bool.Parse((string) parseData[i]["breakLimit_success"]);
			composestruct.breakLimit_fail 		= bool.Parse((string) parseData[i]["breakLimit_fail"]);
			composestruct.card_id				= int.Parse((string) parseData[i]["card2_id"]);
			
			// The before and after values are read in pairs; the key names are used exactly as the
			// server sends them.
			composestruct.before_exp			= int.Parse((string) parseData[i]["before_exp"]);
			composestruct.before_level			= int.Parse((string) parseData[i]["before_lv"]);
			composestruct.before_tier			= int.Parse((string) parseData[i]["before_tier"]);
			composestruct.before_tier_point		= int.Parse((string) parseData[i]["before_tiper_point"]);
			
			composestruct.after_exp				= int.Parse((string) parseData[i]["after_exp"]);
			composestruct.after_level			= int.Parse((string) parseData[i]["after_lv"]);
			composestruct.after_tier			= int.Parse((string) parseData[i]["after_tier"]);
			composestruct.after_tier_point		= int.Parse((string) parseData[i]["after_tiper_point"]);
			
			composestruct.after_next_exp		= int.Parse((string) parseData[i]["next_exp"]);
			composestruct.force_breakLimit_ac_price = int.Parse((string) parseData[i]["force_breakLimit_ac_price"]);
			
			GM.GM.composeResultList.Add(composestruct);
		}
		
		GM.GM.composeResultList.Sort(delegate(Constains.composeResultStruct re1, Constains.composeResultStruct re2) { return re1.number.CompareTo(re2.number); } );
	}

	// --- 메시지 목록 조회 시 파싱함수 --- //
	private List<Constains.messageStruct> parseMessageList(JSONNode parseData) {
		List<Constains.messageStruct> tmpList = new List<Constains.messageStruct>();
		
		for(int i = 0; i < parseData.Count; i++) {
			Constains.messageStruct messageStruct = new Constains.messageStruct();
			
			// The sender's name and icon come from the first element of each message's user array,
			// while to_user contributes only names. Sorting by id descending puts the largest id
			// first.
			messageStruct.messageID					= int.Parse((string) parseData[i]["id"]);
			messageStruct.messageToID				= (string) parseData[i]["to_user_id"];
			messageStruct.messageFromID				= (string) parseData[i]["from_user_id"];
			messageStruct.messageUserName			= (string) parseData[i]["user"][0]["name"];
			messageStruct.messageTime				= (string) parseData[i]["created_time"];
			messageStruct.messageText				= (string) parseData[i]["message"];
			messageStruct.messageICON				= (string) parseData[i]["user"][0]["representative_card"];
			
			messageStruct.toUser					= new List<string>();
			
			for(int j = 0; j < parseData[i]["to_user"].Count; j++) {
				messageStruct.toUser.Add((string) parseData[i]["to_user"][j]["name"]);
			}
			
			tmpList.Add(messageStruct);
		}	
		
		tmpList.Sort(delegate(Constains.messageStruct msg1, Constains.messageStruct msg2) { return msg2.messageID.CompareTo(msg1.messageID); } ); // -- 메시지 최신 순서로 정렬
		
		return tmpList;
	}

	// --- 선물 목록 조회 시 파싱함수 --- //
	private List<Constains.giftStruct> parseGiftList(JSONNode parseData) {
		List<Constains.giftStruct> tmpList = new List<Constains.giftStruct>();

		for(int i = 0; i < parseData.Count; i++) {
			Constains.giftStruct giftData = new Constains.giftStruct();
			
			// item_id goes through int.Parse for every gift, so each gift entry needs a numeric
			// item_id even when the gift is not an item.
			giftData.gift_id			= int.Parse((string) parseData[i]["gift_id"]);
			giftData.gift_type			= (string) parseData[i]["gift_type"];
			giftData.gift_description	= (string) parseData[i]["gift_description"];
			giftData.gift				= int.Parse((string) parseData[i]["gift"]);
			giftData.gift_name			= (string) parseData[i]["name"];
			giftData.createdTime		= (string) parseData[i]["created_time"];
			giftData.log_type			= (string) parseData[i]["log_type"];
			giftData.item_id			= int.Parse((string) parseData[i]["item_id"]);
			giftData.item_type			= (string) parseData[i]["item_type"];
			
			tmpList.Add(giftData);
		}	
		
		tmpList.Sort(delegate(Constains.giftStruct gift1, Constains.giftStruct gift2) { return gift2.gift_id.CompareTo(gift1.gift_id); } ); // -- 선물 목록 최신 순서로 정렬
		
		return tmpList;
	}

	// -- 컬렉션 조회 시 파싱함수 -- //
	private List<Constains.collectionStruct> parseCollectionList(JSONNode parseData) {
		List<Constains.collectionStruct> tmpList = new List<Constains.collectionStruct>();
        Constains.collectionStruct collection;
		
		for(int i = 0; i < parseData.Count; i++) {
			collection = new Constains.collectionStruct();
			
			collection.card_id			= (string) parseData[i]["card_id"];			
			// character_id is the card id with its last two characters removed, for example card
			// "10203" gives character "102". The character list has to hold that id, because
			// artist, name, birthday and the other profile fields are copied from the match.
			collection.character_id		= collection.card_id.Remove(collection.card_id.Length -1 -1);
			Constains.characterStruct characterData = GM.GM.characterList.Find(x => x.character_id == collection.character_id);
			
			collection.artist			= characterData.artist;
			collection.charscript		= characterData.description;
			collection.name				= characterData.name;
			
			collection.l2d				= bool.Parse((string) parseData[i]["l2d"]);
			collection.birth_month 		= int.Parse(characterData.birth_month);
			collection.birth_day 		= int.Parse(characterData.birth_day);
			collection.cv 				= characterData.cv;
			collection.hometown 		= characterData.hometown;
			collection.age 				= characterData.age;
			collection.blood_type 		= characterData.blood_type;
			collection.three_size 		= characterData.three_size;
			collection.height 			= characterData.height;
			
			tmpList.Add(collection);
		}
		
		return tmpList;
	}

	// -- 시나리오 정보 파싱함수 -- //	
	private List<Constains.scenarioStruct> parseScenarioList(JSONNode parseData) {
		List<Constains.scenarioStruct> tmpList = new List<Constains.scenarioStruct>();
		
		for(int i = 0; i < parseData.Count; i++) {
			Constains.scenarioStruct scenarioNode = new Constains.scenarioStruct();
			
			scenarioNode.character_id	= (string) parseData[i]["character_id"];
			scenarioNode.scene_title	= (string) parseData[i]["scene"];
			scenarioNode.description	= (string) parseData[i]["description"];
			scenarioNode.xml_file		= (string) parseData[i]["xml"];
			scenarioNode.xml_scene		= (string) parseData[i]["xml_scene"];
			scenarioNode.order			= int.Parse((string) parseData[i]["order"]);
			
			// cg is used only when cg_num is above 0. With 1 the whole text is one entry.
			// Otherwise it is split on commas and the first cg_num parts are kept, so "a,b,c" with
			// cg_num 2 gives [a, b]. A text with fewer parts than cg_num makes the loop throw.
			scenarioNode.cg_num			= int.Parse((string) parseData[i]["cg_num"]);
			scenarioNode.cgList			= new List<string>();
            if (scenarioNode.cg_num > 0)
            {
                string cgstring = (string)parseData[i]["cg"];

                switch(scenarioNode.cg_num)
                {
                    case 1:
                        scenarioNode.cgList.Add(cgstring);
                        break;

                    default:
                        string[] cgArray = cgstring.Split(',');
                        for (int j = 0; j < scenarioNode.cg_num; j++)
                        {
                            scenarioNode.cgList.Add(cgArray[j]);
                        }
                        break;
                } 
            }
            
			tmpList.Add(scenarioNode);
		}
		
		return tmpList;
	}

	// -- 코스튬의 정보 파싱함수 -- //	
	private List<Constains.costumeStruct> parseCostumeList(JSONNode parseData) {
		List<Constains.costumeStruct> tmpList = new List<Constains.costumeStruct>();
		
		for(int i = 0; i < parseData.Count; i++) {
			Constains.costumeStruct costumeNode = new Constains.costumeStruct();
			
			// Reads the costume options offered for one card; as in parseCardStruct, talent comes
			// from the technic key.
			costumeNode.card_id				= (string) parseData[i]["card_id"];
			
			costumeNode.posY				= (string) parseData[i]["y"];
			costumeNode.ap_cost				= int.Parse((string) parseData[i]["ap_cost"]);
			costumeNode.level_lower_bound	= int.Parse((string) parseData[i]["level_lower_bound"]);
			costumeNode.talent				= int.Parse((string) parseData[i]["technic"]);
			costumeNode.passion				= int.Parse((string) parseData[i]["passion"]);
			costumeNode.visual				= int.Parse((string) parseData[i]["visual"]);
			costumeNode.l2d					= bool.Parse((string) parseData[i]["l2d"]);
			costumeNode.skill_name			= (string) parseData[i]["skill_name"];
			costumeNode.skill_desc			= (string) parseData[i]["skill_description"];
			
			tmpList.Add(costumeNode);
		}
		
		return tmpList;
	}

	// --- 일반 퀘스트 리스트 파싱 --- //
	private List<Constains.questStruct> parseNormalQuestList(JSONNode parseData) {
		List<Constains.questStruct> tmpList = new List<Constains.questStruct>();
		
		for(int i = 0; i < parseData.Count; i++) {
			Constains.questStruct questStruct = new Constains.questStruct();

			// Fills only the normal-quest fields; rare and event fields stay at their defaults.
			// The list is sorted by normal_id ascending at the end.
			questStruct.quest_name		= (string) parseData[i]["quest_name"];
			questStruct.normal_id		= int.Parse((string) parseData[i]["normal_id"]);
			questStruct.ap_cost			= int.Parse((string) parseData[i]["ap_cost"]);
			questStruct.sc_earn			= int.Parse((string) parseData[i]["sc"]);
			questStruct.difficulty		= int.Parse((string) parseData[i]["difficulty"]);
			questStruct.gold			= int.Parse((string) parseData[i]["gold"]);
			questStruct.exp				= int.Parse((string) parseData[i]["exp"]);
			questStruct.score			= int.Parse((string) parseData[i]["score"]);
			questStruct.reward1			= int.Parse((string) parseData[i]["reward1"]);
			questStruct.reward2			= int.Parse((string) parseData[i]["reward2"]);
			questStruct.reward1_type	= (string) parseData[i]["reward1_type"];
			questStruct.reward2_type	= (string) parseData[i]["reward2_type"];
			questStruct.t				= float.Parse((string) parseData[i]["t"]);
			questStruct.p				= float.Parse((string) parseData[i]["p"]);
			questStruct.v				= float.Parse((string) parseData[i]["v"]);

			tmpList.Add(questStruct);
		}

		tmpList.Sort(delegate(Constains.questStruct quest1, Constains.questStruct quest2) { return quest1.normal_id.CompareTo(quest2.normal_id); } );
		
		return tmpList;
	}

	// --- 레어 퀘스트 리스트 파싱 --- //
	private List<Constains.questStruct> parseRareQuestList(JSONNode parseData) {
		List<Constains.questStruct> tmpList = new List<Constains.questStruct>();
		
		for(int i = 0; i < parseData.Count; i++) {
			Constains.questStruct questStruct = new Constains.questStruct();

			questStruct.quest_name			= (string) parseData[i]["quest_name"];
			// Each rare quest carries its participant counts, owner, end time, music, scores and
			// three tiered rewards; every numeric field is required.
			questStruct.rare_gid			= int.Parse((string) parseData[i]["rare_gid"]);
			questStruct.total_number		= int.Parse((string) parseData[i]["total_number"]);
			questStruct.partic_number		= int.Parse((string) parseData[i]["partic_number"]);
			questStruct.owner_id			= int.Parse((string) parseData[i]["owner"]);	
			questStruct.end_time			= long.Parse((string) parseData[i]["end_time"]);
			questStruct.music_id			= int.Parse((string) parseData[i]["music_id"]);
			questStruct.difficulty			= int.Parse((string) parseData[i]["difficulty"]);
			questStruct.gold				= int.Parse((string) parseData[i]["gold"]);
			questStruct.exp					= int.Parse((string) parseData[i]["exp"]);
			questStruct.clear_score			= int.Parse((string) parseData[i]["clear_score"]);
			questStruct.score				= int.Parse((string) parseData[i]["total_score"]);
			questStruct.rewardB				= int.Parse((string) parseData[i]["rewardB"]);
			questStruct.rewardA				= int.Parse((string) parseData[i]["rewardA"]);
			questStruct.rewardS				= int.Parse((string) parseData[i]["rewardS"]);
			questStruct.rewardB_type		= (string) parseData[i]["rewardB_type"];
			questStruct.rewardA_type		= (string) parseData[i]["rewardA_type"];
			questStruct.rewardS_type		= (string) parseData[i]["rewardS_type"];
			questStruct.t					= float.Parse((string) parseData[i]["t"]);
			questStruct.p					= float.Parse((string) parseData[i]["p"]);
			questStruct.v					= float.Parse((string) parseData[i]["v"]);
			questStruct.rank				= (string) parseData[i]["group_rank"];

			// The literal "null" group rank becomes "F". Unlike the result calls, rank is not
			// upper-cased here. The list is sorted by rare_gid ascending at the end.
			if(questStruct.rank == "null") {
				questStruct.rank = "F";
			}
			
			tmpList.Add(questStruct);
		}

		tmpList.Sort(delegate(Constains.questStruct quest1, Constains.questStruct quest2) { return quest1.rare_gid.CompareTo(quest2.rare_gid); } );
		
		return tmpList;
	}

	// --- 이벤트 퀘스트 정보 파싱 --- //
	private Constains.questStruct parseEventQuest(JSONNode parseData) {
		Constains.questStruct questStruct = new Constains.questStruct();
		
		// Parses one event quest object; networkGetQuests passes only element 0 of the event
		// array.
		questStruct.event_id= int.Parse((string) parseData["event_quest_id"]);
		questStruct.music_id= int.Parse((string) parseData["music_id"]);
		questStruct.quest_name= (string) parseData["quest_name"];
		questStruct.description= (string) parseData["description"];
		questStruct.difficulty= int.Parse((string) parseData["difficulty"]);
		questStruct.end_time= long.Parse((string) parseData["end_time"]);
		questStruct.next_refresh_time= long.Parse((string) parseData["next_refresh_time"]);
		questStruct.isEnd= bool.Parse((string) parseData["end"]);
		questStruct.t = float.Parse((string) parseData["t"]);
		questStruct.p = float.Parse((string) parseData["p"]);
		questStruct.v = float.Parse((string) parseData["v"]);

		return questStruct;
	}

	// --- 퀘스트 뮤직 리스트 파싱 --- //
	private List<Constains.questMusicStruct> parseQuestMusicList(JSONNode parseData) {
		List<Constains.questMusicStruct> musicList = new List<Constains.questMusicStruct>();

		for(int i = 0; i < parseData.Count; i++) {
			Constains.questMusicStruct quest = new Constains.questMusicStruct();
			
			quest.music_id			= int.Parse((string) parseData[i]["music_id"]);
			quest.difficulty		= int.Parse((string) parseData[i]["difficulty"]);
			quest.musicName			= (string) parseData[i]["musicName"];
			quest.free				= bool.Parse((string) parseData[i]["free"]);
			quest.ch1				= (string) parseData[i]["ch1"];
			quest.ch2				= (string) parseData[i]["ch2"];
			quest.ch3				= (string) parseData[i]["ch3"];
			quest.clearscore		= int.Parse((string) parseData[i]["clear_score"]);

			// Each entry embeds a record object whose counters are all int.Parsed, so every music
			// entry has to include a complete record.
			quest.record			= new Constains.questMusicRecordStruct();
			quest.record.best_rank	= (string) parseData[i]["record"]["best_rank"];
			quest.record.best_score	= int.Parse((string) parseData[i]["record"]["best_score"]);
			quest.record.clear_count		= int.Parse((string) parseData[i]["record"]["clear_count"]);
			quest.record.combo_count		= int.Parse((string) parseData[i]["record"]["combo_count"]);
			quest.record.srank_count		= int.Parse((string) parseData[i]["record"]["srank_count"]);
			quest.record.max_clear_count	= int.Parse((string) parseData[i]["record"]["max_clear_count"]);
			quest.record.max_combo_count	= int.Parse((string) parseData[i]["record"]["max_combo_count"]);
			quest.record.max_srank_count	= int.Parse((string) parseData[i]["record"]["max_srank_count"]);
			
			musicList.Add(quest);
		}
		
		return musicList;
	}

	// -- 각종 알림 정보 파싱 -- //
	private Constains.alarmStruct parseAlaramData(JSONNode parseData) {
		Constains.alarmStruct alarmStruct = new Constains.alarmStruct();

		// Reads the five alarm counters (news, gift, following, message, quest) into one
		// alarmStruct.
		alarmStruct.newsAlarm = int.Parse((string) parseData["news"]);
		alarmStruct.giftAlarm = int.Parse((string) parseData["gift"]);
		alarmStruct.followingAlarm = int.Parse((string) parseData["following"]);
		alarmStruct.messageAlarm = int.Parse((string) parseData["message"]);
		alarmStruct.questAlarm = int.Parse((string) parseData["quest"]);

		return alarmStruct;
	}

	// -- 스테이지 데이터 파싱 리스트 -- //
	private Constains.stageData parseStageData(JSONNode parseData) {
		Constains.stageData stageData = new Constains.stageData();
		
		// Builds the play data for one stage from a quest/play reply: timing and chart fields,
		// three bonus multipliers, then the unit and its cards.
		stageData.musicStartDelay		= float.Parse((string) parseData["musicStartDelay"]);
		stageData.musicMPB				= float.Parse((string) parseData["musicMPB"]);
		stageData.difficulty			= int.Parse((string) parseData["difficulty"]);
		stageData.musicBPM				= int.Parse((string) parseData["musicBPM"]);
		stageData.musicTotalBeat		= int.Parse((string) parseData["musicTotalBeat"]);
		stageData.noteArray				= (string) parseData["noteArray"];
		stageData.noteTypeArray			= (string) parseData["noteTypeArray"];
		
		// noteType is compared after stripping the JSON quotes from ToString. Exactly "beat"
		// selects beat timing, and any other value, including a missing key, selects time.
		if(parseData["noteType"].ToString().Replace("\"", string.Empty) == "beat")
			stageData.noteType = Constains.stageData.eNoteType.beat;
		else
			stageData.noteType = Constains.stageData.eNoteType.time;

		stageData.musicName				= (string) parseData["musicName"];
		stageData.musicFile				= (string) parseData["musicAssetName"];
		stageData.musicID				= (string) parseData["music_id"];

		stageData.ch1					= int.Parse((string) parseData["ch1"]);
		stageData.ch2					= int.Parse((string) parseData["ch2"]);
		stageData.ch3					= int.Parse((string) parseData["ch3"]);

		stageData.ch1_bonus				= int.Parse((string) parseData["ch1_bonus"]);
		stageData.ch2_bonus				= int.Parse((string) parseData["ch2_bonus"]);
		stageData.ch3_bonus				= int.Parse((string) parseData["ch3_bonus"]);

		// Multipliers come from top-level T, P and V when T is present, else from quest.t, quest.p
		// and quest.v, else all 1. In the first two cases a 0 is turned into 1. For example, T
		// "0", P "1.5", V "2" gives bonusT 1, bonusP 1.5 and bonusV 2.
		if(parseData["T"] != null) {
			stageData.bonusT				= float.Parse((string) parseData["T"]);
			stageData.bonusP				= float.Parse((string) parseData["P"]);
			stageData.bonusV				= float.Parse((string) parseData["V"]);

			if(stageData.bonusT == 0) 
				stageData.bonusT = 1;
			if(stageData.bonusP == 0) 
				stageData.bonusP = 1;
			if(stageData.bonusV == 0) 
				stageData.bonusV = 1;
		}
		
		else if(parseData["quest"] != null) {
			stageData.bonusT				= float.Parse((string) parseData["quest"]["t"]);
			stageData.bonusP				= float.Parse((string) parseData["quest"]["p"]);
			stageData.bonusV				= float.Parse((string) parseData["quest"]["v"]);
			
			if(stageData.bonusT == 0) 
				stageData.bonusT = 1;
			if(stageData.bonusP == 0) 
				stageData.bonusP = 1;
			if(stageData.bonusV == 0) 
				stageData.bonusV = 1;
		}

		else {
			stageData.bonusT				= 1;
			stageData.bonusP				= 1;
			stageData.bonusV				= 1;
		}
		
		// Repeats the field list of parseUnitStruct against parseData["unit"] and stores the
		// result as the stage's unit.
		Constains.unitStruct tmpUnitStruct 	= new Constains.unitStruct();
		tmpUnitStruct.user_id				= int.Parse( (string) parseData["unit"]["user_id"] );					// [int] 유저ID(미사용)
		tmpUnitStruct.unit_id				= int.Parse( (string) parseData["unit"]["unit_id"] );					// [int] 유닛ID
		tmpUnitStruct.unit_pos				= int.Parse( (string) parseData["unit"]["number"] );					// [int] 유닛포지션
		tmpUnitStruct.unit_rank				= int.Parse( (string) parseData["unit"]["unit_ranking"] );				// [int] 유닛랭킹
		tmpUnitStruct.popularity			= int.Parse( (string) parseData["unit"]["popularity"] );				// [int] 인기도
		tmpUnitStruct.leader_id				= int.Parse( (string) parseData["unit"]["leader_id"] );					// [int] 리더ID
		tmpUnitStruct.memberList			= new Dictionary<int, int>();											// [dict] 멤버들(1~3) - 아이디
		
		int membase1 = int.Parse( (string) parseData["unit"]["member_1"] );
		int membase2 = int.Parse( (string) parseData["unit"]["member_2"] );
		int membase3 = int.Parse( (string) parseData["unit"]["member_3"] );

		tmpUnitStruct.memberList.Add(1, membase1);
		tmpUnitStruct.memberList.Add(2, membase2);
		tmpUnitStruct.memberList.Add(3, membase3);

		tmpUnitStruct.name					= (string) parseData["unit"]["unit_description"];						// [string] 유닛명(개발 때문에 한글명임, 미사용)
		tmpUnitStruct.level					= int.Parse( (string) parseData["unit"]["level"] );						// [int] 유닛레벨 
		tmpUnitStruct.exp					= int.Parse( (string) parseData["unit"]["exp"] );						// [int] 유닛경험치
		tmpUnitStruct.nextExp				= int.Parse( (string) parseData["unit"]["next_exp"] );					// [int] 유닛다음레벨업경험치
		tmpUnitStruct.usable 				= (string) parseData["unit"]["usable"];									// [string] 유닛의 유무 프린트

		stageData.unitData					= tmpUnitStruct;
		
		stageData.cardData = new List<Constains.cardStruct>();

		// Each card in unit.card_list goes through parseCardStruct, so error entries appear in
		// cardData with card_id 0.
		for(int i = 0; i < parseData["unit"]["card_list"].Count; i++) {
			stageData.cardData.Add(parseCardStruct(parseData["unit"]["card_list"][i]));
		}

		return stageData;
	}

	// --- 배너 파싱 함수 --- //
	private List<Constains.bannerStruct> parseBanner(JSONNode parseData) {
		List<Constains.bannerStruct> bannerList = new List<Constains.bannerStruct>();

		for(int i = 0; i < parseData.Count; i++) {
			Constains.bannerStruct cbStruct = new Constains.bannerStruct();

			// Banners are kept in the server's order; no sort is applied.
			cbStruct.id					= int.Parse((string) parseData[i]["id"]);
			cbStruct.target_id 			= (string) parseData[i]["target_id"];	
			cbStruct.name				= (string) parseData[i]["name"];
			cbStruct.text				= (string) parseData[i]["text"];
			cbStruct.type				= (string) parseData[i]["type"];
			cbStruct.img				= (string) parseData[i]["img"];
			
			bannerList.Add(cbStruct);
		}

		return bannerList;
	}

	// -- 경매 정보 파싱 함수 (메인 파싱함수) -- //
	private void parseAuction(JSONNode parseData) {
		Constains.auctionStruct auctionStruct = new Constains.auctionStruct();

		// Reads the auction header, its bidders and its reward bands, then replaces
		// GM.GM.auctionInfo. networkGetAuctionBidUser and networkPostAuctionBidding build their
		// paths from this id.
		auctionStruct.id 				= int.Parse((string) parseData["id"]);
		auctionStruct.title				=  (string) parseData["title"];
		auctionStruct.description		=  (string) parseData["description"];
		auctionStruct.type 				=  (string) parseData["auction_type"];
		auctionStruct.reward_type		=  (string) parseData["reward_type"];
		auctionStruct.reward_id			=  (string) parseData["reward_id"];
		auctionStruct.end_time			= long.Parse((string) parseData["end_time"]);
		auctionStruct.next_refresh_time	= long.Parse((string) parseData["next_refresh_time"]);
		auctionStruct.is_end			= bool.Parse((string) parseData["is_end"]);
		auctionStruct.is_start			= bool.Parse((string) parseData["is_start"]);
		auctionStruct.bidding_type		=  (string) parseData["bidding_type"];
		auctionStruct.entry_price		= int.Parse((string) parseData["entry_price"]);
		auctionStruct.tax 				=  (string) parseData["auction_tax"];
		auctionStruct.special			= bool.Parse((string) parseData["special"]);

		auctionStruct.bidders			= parseAuctionBidders(parseData["bidders"]);
		auctionStruct.rewards			= parseAuctionRewards(parseData["event_rewards"]);

		GM.GM.auctionInfo				= auctionStruct;
	}

	// -- 경매 정보 파싱 함수2 (경매 입찰자 리스트 파싱) -- //
	private List<Constains.auctionBidderStruct> parseAuctionBidders(JSONNode parseData) {
		List<Constains.auctionBidderStruct> bidderList = new List<Constains.auctionBidderStruct>();

		for(int i = 0; i < parseData.Count; i++) {
			Constains.auctionBidderStruct cbStruct = new Constains.auctionBidderStruct();

			// Bidders keep the server's order, and representative_card becomes user_icon.
			cbStruct.name				= (string) parseData[i]["name"];
			cbStruct.user_id			= int.Parse((string) parseData[i]["user_id"]);
			cbStruct.user_icon			= (string) parseData[i]["representative_card"];
			cbStruct.ranking			= int.Parse((string) parseData[i]["ranking"]);
			cbStruct.bidding_price		= int.Parse((string) parseData[i]["bidding_price"]);

			bidderList.Add(cbStruct);
		}

		return bidderList;
	}

	// -- 경매 정보 파싱 함수3 (리워드 정보 파싱) -- //
	private List<Constains.auctionRewardStruct> parseAuctionRewards(JSONNode parseData) {
		List<Constains.auctionRewardStruct> rewardList = new List<Constains.auctionRewardStruct>();

		for(int i = 0; i < parseData.Count; i++) {
			Constains.auctionRewardStruct cbStruct = new Constains.auctionRewardStruct();

			cbStruct.start_rank			= int.Parse((string) parseData[i]["start_rank"]);
			cbStruct.end_rank			= int.Parse((string) parseData[i]["end_rank"]);
			cbStruct.desctiption		= (string) parseData[i]["description"];

			rewardList.Add(cbStruct);
		}

		// Sorted by start_rank ascending, so bands 11-50, 1-3 and 4-10 end up as 1-3, 4-10 and
		// 11-50.
		rewardList.Sort(delegate(Constains.auctionRewardStruct rew1, Constains.auctionRewardStruct rew2) { return rew1.start_rank.CompareTo(rew2.start_rank); } );

		return rewardList;
	}

	// -- 이벤트 확률 파싱함수 (이벤트 퀘스트) -- //
	private void parseEventRate(JSONNode parseData) {
		for(int i = 0; i < parseData.Count; i++) {
			// Only ComposeCost changes state. BreakLimitFailProb, RareQuestProb and ComposeExp are
			// matched and ignored, and unknown variable names fall through the switch with no
			// effect.
			switch((string) parseData[i]["variable"]) {				// 변수명 파악하기
				case "ComposeCost":										// 합성 판매가격 -- 특정 확률로 합성 시 소모 코스트가 88% 할인됨
					GM.GM.Gamedata.composeCostSaleRate = float.Parse((string) parseData[i]["value"]);	// 88% 할인과 같이, 0.88f UI에 출력하기
					break;

				case "BreakLimitFailProb":								// 진화 실패 확률
					break;

				case "RareQuestProb":									// 레어퀘스트 열림 확률
					break;

				case "ComposeExp":										// 합성경험치 1.2배	
					break;
			}
		}
	}

	// -- 뉴스 리스트 파싱함수 -- //
	private void parseNewsList(JSONNode parseData) {
		// Sorted by order ascending and stored in GM.GM.newsList; networkGetNews repeats the same
		// parse for the standalone news request.
		List<Constains.newsStruct> tmpList = new List<Constains.newsStruct>();
		
		for(int i = 0; i < parseData.Count; i++) {
			Constains.newsStruct tmpNewsStruct = new Constains.newsStruct();
			
			tmpNewsStruct.order				= int.Parse((string) parseData[i]["order"]);
			tmpNewsStruct.news_title		= (string) parseData[i]["news_title"];
			tmpNewsStruct.news_asset		= (string) parseData[i]["news_asset"];
			tmpNewsStruct.news_frocks		= (string) parseData[i]["news_frocks"];
			
			tmpList.Add(tmpNewsStruct);
		}

		tmpList.Sort(delegate(Constains.newsStruct news1, Constains.newsStruct news2) { return news1.order.CompareTo(news2.order); } );
		
		GM.GM.newsList = tmpList;
	}

	// -- 버잔 정보 파싱함수 -- //
	private void parseVersion(JSONNode parseData) {
		// currentVersion is replaced by a new versionStruct with only version and regular_check
		// set, so a regular_check_msg stored earlier by the main frame is reset.
		Constains.versionStruct versionStruct = new Constains.versionStruct();

		versionStruct.version = (string) parseData["version"];
		versionStruct.regular_check = bool.Parse((string) parseData["regular_check"]);


		string sagwaVar = (string) parseData["sagwa_r"];
		// isNextVer is true only when sagwa_r equals GM.versionCode exactly, as an ordinal string
		// comparison.
		if(GM.versionCode == sagwaVar) {
			GM.isNextVer = true;
		} else {
			GM.isNextVer = false;
		}
		
		GM.currentVersion = versionStruct;
	}

	// -- 로딩 정보(스킬, 에셋 리스트) 요청 -- //
	public IEnumerator networkGetLoading() {
		yield return StartCoroutine( networkGetFunc("loading"));
		JSONNode parseText = parseTextList["loading"];

		if(!GM.getNetworkError()) {
			List<Constains.skillStruct> skillList = new List<Constains.skillStruct>();

			// The skills array only decides how many empty skill entries are created; none of
			// their fields are read.
			for(int i = 0; i < parseText["data"]["skills"].Count; i++) {
				Constains.skillStruct skillNode = new Constains.skillStruct();
				skillList.Add(skillNode);
			}
			
			GM.GM.skillList = skillList;	// GM의 스킬 리스트에 저장

			// 필요한 에셋번들목록을 파싱하여 GM의 에셋번들 조회리스트에 추가
			List<Constains.assetFileStruct> assetList = new List<Constains.assetFileStruct>();
			
			// Each asset gives url, name, size and checksum. The list replaces
			// GM.GM.assetDownloadList, which networkGetVoice replaces again when it runs.
			for(int i = 0; i < parseText["data"]["asset"].Count; i++) {
				Constains.assetFileStruct assetNode = new Constains.assetFileStruct();
				
				assetNode.url		= (string) parseText["data"]["asset"][i]["url"];
				assetNode.name		= (string) parseText["data"]["asset"][i]["name"];
				assetNode.size		= int.Parse((string) parseText["data"]["asset"][i]["size"]);
				assetNode.checksum	= (string) parseText["data"]["asset"][i]["checksum"];
				
				assetList.Add(assetNode);
			}

			// base_url is stored and passed to AssetBundleManager before the download list is
			// published to GM.GM.
			AssetURL = (string) parseText["data"]["base_url"];
			AssetBundleManager.setBaseURL(AssetURL);			// AssetURL 셋팅
			
			GM.GM.assetDownloadList = assetList;
		}
	}

	// -- 버전 정보 요청을 위한 파싱 -- //
	public IEnumerator networkGetVersion(Dictionary<string, string> inputData) {
		yield return StartCoroutine( networkGetFunc("version", inputData ));
		JSONNode parseText = parseTextList["version"];

		if(!GM.getNetworkError()) {
			parseVersion(parseText["data"]);
		}
	}
	
	// -- 회원 가입(약관에 동의한 뒤, 게임 데이터 INSERT) --
	public IEnumerator networkPostJoin(string joinData) {
		// Join시 미성년보호자 ID와 PASSWORD가 "null"로 들어올 수 있으니 POST 파라메터 입력시 "null"와 동일한가 체크할 필요가 있음
		string[] userData = joinData.Split("|".ToCharArray());
		// joinData is pipe-separated: name|recommender|unique key|push token. For example,
		// "player1|nullnullnull|abc|tok" sends no recommender_name. On platforms other than
		// Android and iOS the last two parts are ignored and fixed values are sent instead.
		Dictionary<string, string> networkJoinDic = new Dictionary<string, string>();

		networkJoinDic.Add("name"						, userData[0]);	// 이름
		
		if(userData[1] != "nullnullnull") {
			networkJoinDic.Add("recommender_name"		, userData[1]);	// 추천인 성, 이름, 코드 모두 null로 들어옴
		}
		
		if(Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer) {
			networkJoinDic.Add("unique_key"				, userData[2]);	// 디바이스 Unique Key
			networkJoinDic.Add("push_token"				, userData[3]);	// GCM 토큰 or APNS 토큰
		}
		else {
			networkJoinDic.Add("unique_key"				, "YOUR_DEVICE_UNIQUE_KEY");	// 디바이스 Unique Key
			networkJoinDic.Add("push_token"				, "YOUR_PUSH_TOKEN");	// GCM 토큰 or APNS 토큰
		}
		
		// The payload is built from the plain fields. With encryptedConnect they are then cleared
		// so the form carries only encryptedString; without it the form carries both.
		string encryptedString = encrypteNetworkValue(networkJoinDic);
		
		if(encryptedConnect) {
			networkJoinDic.Clear();
		}
		
		networkJoinDic.Add("encryptedString"	, encryptedString);

		// user/new is sent without a token. On Android it goes through the plugin and is answered
		// through Callback.
		yield return StartCoroutine( networkPostFunc("user/new", networkJoinDic) );
		
		JSONNode parseText = parseTextList["user/new"];	// 파싱된 리스트를 불러옴
		
		// Everything below runs only without a network error. parseUser fills GM.GM.User first,
		// then the registration flag and temporary credentials are read from the same data object.
		if(!GM.getNetworkError()) {
			parseUser(parseText["data"]);
			
			GM.GM.Gamedata.registered_email = bool.Parse((string) parseText["data"]["registered_email"]);

			// 임시로 아이디 패스워드 해놓음, DB에 조회는 networkPOSTLogin에서
			string tempID = (string) parseText["data"]["temporary_email"];
			string tempPWD = (string) parseText["data"]["temporary_password"];

			// login.data gets three lines: the temporary email and password, each encrypted with
			// CommonCrypt.EncryptString_Aes, and the registered_email flag written as "True" or
			// "False".
			string[] writeData = {CommonCrypt.EncryptString_Aes(tempID, "LOGIN_DATA_KEY"), CommonCrypt.EncryptString_Aes(tempPWD, "LOGIN_DATA_KEY"), GM.GM.Gamedata.registered_email.ToString()};
			File.WriteAllLines(CommonFunc.pathForDocumentsFile("login.data"), writeData);
		}
	}
	
	// -- 로그인 -- //	
	public IEnumerator networkPostLogin(string userData) {
		// userData is pipe-separated like the join string: email|password|unique key|push token.
		// The last two parts are used only on Android and iOS.
		string[] loginData = userData.Split("|".ToCharArray());
		Dictionary<string, string> networkLoginDic = new Dictionary<string, string>();

		networkLoginDic.Add("email"			, loginData[0]);					// ID -- String형, 백엔드에서 Unique 조건에 조회함.
		networkLoginDic.Add("password"		, loginData[1]);					// Password(Under 10 Char)

		// 디바이스 고유 키, GCM(혹은 APNS)의 푸쉬 토큰을 추가해줍니다.
		if(Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer) {
			networkLoginDic.Add("unique_key", loginData[2]);
			networkLoginDic.Add("push_token", loginData[3]);
		} else {
			networkLoginDic.Add("unique_key"	, "PC_UNIQUE_KEY");	// 디바이스 Unique Key
			networkLoginDic.Add("push_token"	, "PC_PUSH_TOKEN");	// GCM 토큰 or APNS 토큰
		}

		string networkEncryptString = encrypteNetworkValue(networkLoginDic);
		
		if(encryptedConnect) {
			networkLoginDic.Clear();
		}

		networkLoginDic.Add("encryptedString"	, networkEncryptString);
		
		yield return StartCoroutine( networkPostFunc("user/login"		, networkLoginDic ) );	// URI-API: user/login
		
		JSONNode parseText = null;
		// Unlike the other callers, this uses TryGetValue, so a missing entry leaves parseText
		// null instead of throwing KeyNotFoundException. The block below runs only when no network
		// error is flagged.
		parseTextList.TryGetValue("user/login", out parseText);			// 파싱된 리스트를 불러옴

		if(!GM.getNetworkError()) {
			// The token saved here is what networkPOST adds to every later POST except login and
			// join.
			token = (string) parseText["data"]["token"];					// 받아온 토큰을 저장해두고, 이후 usage에서 token 토큰에 담아서 보냄.

			Constains.GameManager gmStruct;
			gmStruct = new Constains.GameManager();

			parseUser(parseText["data"]);
			
			// 출석부를 위한 오늘 날짜 판별. 다른 날짜를 제외하고, 일(Day)만 따로 처리함
			TimeSpan time = TimeSpan.FromMilliseconds(long.Parse( (string) parseText["data"]["now_time"]) + 32400000 );	// 9시간(KST)을 더해줌
			DateTime date = new DateTime(1970, 1, 1) + time;										// KOR Time Check.
			GM.loginDay = date.Day;
			
			// Get User's birth days
			if( parseText["data"]["birth_month"].ToString().Replace("\"", string.Empty).ToLower() != "null" && parseText["data"]["birth_month"].ToString().Replace("\"", string.Empty).ToLower() != null) {
				
				// Parse and Replace "", Check binary
				GM.GM.User.birth_month = int.Parse( (string) parseText["data"]["birth_month"] );
			}
			else {
				// This overrides what parseUser stored for the birthday. A month or day whose
				// quote-stripped, lower-cased text is "null" becomes 1 here, where parseUser had
				// left it unchanged.
				GM.GM.User.birth_month = 1;
			}

			if( parseText["data"]["birth_day"].ToString().Replace("\"", string.Empty).ToLower() != "null" && parseText["data"]["birth_day"].ToString().Replace("\"", string.Empty).ToLower() != null ) {

				// Parse and Replace "", Check binary
				GM.GM.User.birth_day = int.Parse( (string) parseText["data"]["birth_day"] );				
			}
			else {
				// Same fallback to 1 for the day, independent of the month: a reply with a month
				// but a null day gives birth_day 1.
				GM.GM.User.birth_day = 1;
			}

			GM.GM.User.recommender_code			 = (string) parseText["data"]["recommender_code"];
			
			// parseUser and the birthday writes above go into GM.GM before it is read into
			// gmStruct, so they are part of what is written back at the end.
			gmStruct = GM.GM;
			
			// Gamedata gets a new instance, and the listed settings (volumes, live2dSwitch,
			// notice, the three sort keys, deviceDelay) are assigned into it from GM.GM.Gamedata.
			// Any Gamedata field not set in this block starts from its default.
			gmStruct.Gamedata = new Constains.gamedata();
			gmStruct.Gamedata.bgmVol = GM.GM.Gamedata.bgmVol;
			gmStruct.Gamedata.effectVol = GM.GM.Gamedata.effectVol;
			gmStruct.Gamedata.voiceVol = GM.GM.Gamedata.voiceVol;
			gmStruct.Gamedata.live2dSwitch = GM.GM.Gamedata.live2dSwitch;
			gmStruct.Gamedata.notice = GM.GM.Gamedata.notice;
			gmStruct.Gamedata.firstSort = GM.GM.Gamedata.firstSort;
			gmStruct.Gamedata.secondSort = GM.GM.Gamedata.secondSort;
			gmStruct.Gamedata.thirdSort = GM.GM.Gamedata.thirdSort;
			gmStruct.Gamedata.deviceDelay = GM.GM.Gamedata.deviceDelay;
			
			gmStruct.Gamedata.registered_email = bool.Parse( (string) parseText["data"]["registered_email"] );
			// now_select_unit is taken from the representative unit that parseUser just read.
			gmStruct.Gamedata.now_select_unit = gmStruct.User.representative_unit;
			
			List<Constains.AttendenceInformationStruct> attendBook = new List<Constains.AttendenceInformationStruct>();
			
			// Each attendance_book element goes through parseAttendenceStruct; the book and the
			// current attendance object are stored in separate members.
			for(int i = 0; i < parseText["data"]["attendance_book"].Count; i++) {
				attendBook.Add(parseAttendenceStruct(parseText["data"]["attendance_book"][i]));
			}
			
			gmStruct.AttendList = attendBook;
			gmStruct.AttendanceInfo = parseAttendenceStruct(parseText["data"]["attendance"]);
			
			// Shop items, characters, card tree and achievements all come with the login reply.
			// characterList has to be in place before any later card or collection parse, because
			// those look characters up in it.
			gmStruct.itemShopList = parseItemShopList(parseText["data"]["shop_item_list"]);
			gmStruct.characterList = parseCharacterList(parseText["data"]["character_list"]);		// 캐릭터 리스트는 게임매니저에 저장하여 게임 내에서 길게 한번만 사용.
			gmStruct.cardtreeList = parseCardTreeList(parseText["data"]["card_tree"]);				// 캐릭터 나무 리스트
			gmStruct.archievementList = parseArchievementList(parseText["data"]["achievement_list"]);
			
			// Writing gmStruct back to GM.GM publishes all of the above in one assignment.
			GM.GM = gmStruct;
		}
	}
	
	// -- 회원 정보 입력(최초 가입 후, 데이터 입력시 이용함) -- //
	public IEnumerator networkPostRegister(string registerData) {
		yield return null;
		// registerData is email|password|previous email|previous password|birth month|birth day,
		// with an optional seventh coupon part. Fewer than six parts makes the indexing throw.
		string[] userData = registerData.Split("|".ToCharArray());
		
		Dictionary<string, string> networkRegisterDic = new Dictionary<string, string>();
		networkRegisterDic.Add("email"				, userData[0]);
		networkRegisterDic.Add("password"			, userData[1]);
		networkRegisterDic.Add("prev_email"			, userData[2]);
		networkRegisterDic.Add("prev_password"		, userData[3]);
		networkRegisterDic.Add("birth_month"		, userData[4]);
		networkRegisterDic.Add("birth_day"			, userData[5]);
		
		if(userData.Length > 6)
			networkRegisterDic.Add("coupon"				, userData[6]);
		
		string encryptedString = encrypteNetworkValue(networkRegisterDic);
		
		if(encryptedConnect) {
			networkRegisterDic.Clear();
		}
		
		networkRegisterDic.Add("encryptedString"	, encryptedString);
		
		// The path includes the user id, for example user/12/register, and the reply is looked up
		// under that same string.
		yield return StartCoroutine( networkPostFunc("user/" + GM.GM.User.user_id + "/register", networkRegisterDic) );

		JSONNode parseText = parseTextList["user/" + GM.GM.User.user_id + "/register"];

		if(!GM.getNetworkError()) {
			// On success the birthday comes from the submitted text, not from the reply, and is
			// int.Parsed, so both parts have to be numeric.
			GM.GM.User.birth_month = int.Parse(userData[4]);
			GM.GM.User.birth_day = int.Parse(userData[5]);
			// The coupon flag from the reply is written to the option_core component on the
			// GameObject named "Option", which has to exist in the loaded scene at that moment.
			GameObject.Find("Option").GetComponent<option_core>().couponReg = bool.Parse((string) parseText["data"]["coupon"]);
		}
	}
	
	// -- 회원 패스워드 변경 -- //
	public IEnumerator networkPostPassword(string passwordData) {
		yield return null;
		// Sends the four credential parts, encrypted the same way as registration; the reply is
		// not read.
		string[] userData = passwordData.Split("|".ToCharArray());
		
		Dictionary<string, string> networkRegisterDic = new Dictionary<string, string>();
		networkRegisterDic.Add("email"				, userData[0]);
		networkRegisterDic.Add("password"			, userData[1]);
		networkRegisterDic.Add("prev_email"			, userData[2]);
		networkRegisterDic.Add("prev_password"		, userData[3]);
		
		string encryptedString = encrypteNetworkValue(networkRegisterDic);
		
		if(encryptedConnect) {
			networkRegisterDic.Clear();
		}
		
		networkRegisterDic.Add("encryptedString"	, encryptedString);
		
		yield return StartCoroutine( networkPostFunc("user/" + GM.GM.User.user_id + "/password", networkRegisterDic) );
		
		if(!GM.getNetworkError()) {
		}
	}
	
	// -- 회원 쿠폰 코드 입력 -- //
	public IEnumerator networkPostCoupon(string coupon) {
		yield return null;		
		
		Dictionary<string, string> networkCouponDic = new Dictionary<string, string>();
		// Posts the coupon code to user/{id}/coupon with the session token added by networkPOST;
		// the reply is not read.
		networkCouponDic.Add("coupon"				, coupon);
		
		yield return StartCoroutine( networkPostFunc(("user/" + GM.GM.User.user_id + "/coupon"), networkCouponDic) );
	}
	
	// -- 메인 프레임 조회 -- //
	public IEnumerator networkPostMainFrame(int user_id) {
		// The path comes from the user_id argument rather than GM.GM.User, so the reply key is
		// user/{argument}/main.
		yield return StartCoroutine( networkPostFunc(("user/" + user_id.ToString() + "/main")) );
		JSONNode parseText = parseTextList["user/"+user_id.ToString()+"/main"];
		
		if(!GM.getNetworkError()) {
			// The user object of the main frame goes through parseUser, which also replaces the
			// unit list and resets the selected unit.
			parseUser(parseText["data"]["user"]);
			
			// 로그인 날짜 - AP/SC 값 증가 체크
			TimeSpan time = TimeSpan.FromMilliseconds(long.Parse( (string) parseText["data"]["user"]["now_time"]) + 32400000 );	// 9시간(KST)을 더해줌
			DateTime date = new DateTime(1970, 1, 1) + time;										// KOR Time Check.
			
			// logDay가 0일때는, 해당 함수를 실행시키지 않다가, 로그인 할때 LogDay를 초기화 시켜주니, 그 이후부터 If->Else문 구간에서 Else 구간문을 타게 되니 Day Changed는 안 호출됨.
			// 결과적으로 0일 때는, 아무런 조건도 필요가 없음!
			if(date.Day != GM.loginDay && date.Hour == 1 /* 새벽 1시 날짜 변경 */) {
				// dayChanged is set only when the UTC+9 day differs from loginDay and the hour is
				// 1. With loginDay 14, a reply at 01:20 on the 15th sets it and moves loginDay to
				// 15; the same reply at 00:50 or 02:10 leaves both unchanged.
				GM.dayChanged = true; 
				GM.loginDay = date.Day;										// logDay 업데이트
			}
				
			List<Constains.cardStruct> cardList = new List<Constains.cardStruct>();	// 하드코딩하니까 카드 못가져옴, 스트럭트 추가했으니, 카드 리스트 받아오도록
			
			for(int i = 0; i < parseText["data"]["user_card_list"].Count; i++) {	// 받아온 카드 리스트만큼 반복, 파싱해주면서 리스트 추가
				// Each card goes through parseCardStruct, so the characterList from login has to
				// be loaded already.
				cardList.Add(parseCardStruct(parseText["data"]["user_card_list"][i]));
			}
            // The cards are sorted by the three sort keys in Gamedata and receive the unit list
            // that parseUser stored a moment earlier; user_unit_list replaces that list on the
            // next lines.
            cardList = CommonCardlistSort.sort(cardList, GM.GM.UnitList, new Constains.sortType[] { GM.GM.Gamedata.firstSort, GM.GM.Gamedata.secondSort, GM.GM.Gamedata.thirdSort });   // cardlist 

            GM.GM.CardList = cardList;

			GM.GM.UnitList = parseUnitList(parseText["data"]["user_unit_list"]);			// 유저 카드 리스트도 받아오기
			// Items and follows are replaced from the same reply, alongside the card and unit
			// lists.
			GM.GM.itemList = parseItemList(parseText["data"]["user_items"]);
			GM.GM.friendList = parseFriendList(parseText["data"]["user_follows"]);

			// Get events in prigress
			parseEventProgress(parseText["data"]["event"]);
			
			// Get archieves
			GM.GM.Gamedata.archieves = new List<string>();
			
			// Achievements arrive as plain strings and replace Gamedata.archieves.
			for(int i = 0; i < parseText["data"]["achievements"].Count; i++) {
				GM.GM.Gamedata.archieves.Add((string) parseText["data"]["achievements"][i]);
			}

			// Get main alaram inform them
			GM.GM.Gamedata.mainAlaram = parseAlaramData(parseText["data"]["alarm"]);
			
			// Get Banner and News infoes
			GM.GM.bannerList = parseBanner(parseText["data"]["banner_list"]);

			parseNewsList(parseText["data"]["news_list"]);
			// discount_list is passed to parseEventRate, which keeps only the ComposeCost rate.
			parseEventRate(parseText["data"]["discount_list"]);

			// Only regular_check and its message are updated on the existing currentVersion;
			// version and isNextVer are left as parseVersion set them.
			GM.currentVersion.regular_check = bool.Parse((string) parseText["data"]["version"]["regular_check"]); 
            GM.currentVersion.regular_check_msg = (string)parseText["data"]["version"]["regular_check_msg"]; 
		}
	}

	// -- 유저 포인트 정보 조회 -- // - > Post Main Frame의 프리 Info 가져오기.
	public IEnumerator networkGetUserPoint() {
		// A lighter refresh: parseUserPoint leaves cards, units, name, catchphrase and birthday
		// untouched, and the version flags are updated as in the main frame.
		yield return StartCoroutine( networkGetFunc(("user/" + GM.GM.User.user_id + "/point")) );
		JSONNode parseText = parseTextList["user/" + GM.GM.User.user_id + "/point"];

		if(!GM.getNetworkError()) {
			parseUserPoint(parseText["data"]);

			GM.currentVersion.regular_check = bool.Parse((string) parseText["data"]["version"]["regular_check"]);
			GM.currentVersion.regular_check_msg = (string) parseText["data"]["version"]["regular_check_msg"];
		}
	}

	// -- string 타입의 card id 리스트 로 카드 정보 조회  -- //
	public IEnumerator networkGetCards() {
		yield return null;
		Dictionary<string, string> networkCardsDic = new Dictionary<string, string>();
		networkCardsDic.Add("user_id"				, GM.GM.User.user_id.ToString());
		
		yield return StartCoroutine( networkGetFunc("cards", networkCardsDic) );
		
		JSONNode parseText = parseTextList["cards"];
		
		if(!GM.getNetworkError()) {
			List<Constains.cardStruct> cardList = new List<Constains.cardStruct>();	// CARD_ID[0~n] 을 넘겨받았으니, n값만큼 반복
			// Replaces GM.GM.CardList with the full card list, sorted the same way as in
			// networkPostMainFrame.
			for(int i = 0; i < parseText["data"]["list"].Count; i++) {				// 받아온 카드 리스트만큼 반복, 파싱해주면서 리스트 추가
				cardList.Add(parseCardStruct(parseText["data"]["list"][i]));
			}

            cardList = CommonCardlistSort.sort(cardList, GM.GM.UnitList, new Constains.sortType[] { GM.GM.Gamedata.firstSort, GM.GM.Gamedata.secondSort, GM.GM.Gamedata.thirdSort });	// cardlist 기본 정렬함수 호출

            GM.GM.CardList = cardList;
		}
	}
	
	// -- 카드끼리 합성 합성 -- //
	public IEnumerator networkPostCompose(string card_A, string cardBList) {
		Dictionary<string, string> networkComposeDic = new Dictionary<string, string>();
		networkComposeDic.Add("user_id", GM.GM.User.user_id.ToString());
		networkComposeDic.Add("user_card_id_A", card_A.ToString());
		// cardBList is passed through unchanged as a single field, in whatever format the caller
		// built.
		networkComposeDic.Add("user_card_id_B", cardBList);
		
		yield return StartCoroutine( networkPostFunc("card/compose", networkComposeDic) );
		
		JSONNode parseText = parseTextList["card/compose"];
		
		if(!GM.getNetworkError()) {
			GM.GM.Gamedata.composedCard = new Constains.cardStruct();
			// The data object of the reply is parsed both as the composed card and as the holder
			// of the per-material result list in data.list.
			GM.GM.Gamedata.composedCard = parseCardStruct(parseText["data"]);
			
			parseComposeResult(parseText["data"]["list"]);					// 합성 결과 리스트(몇 개 합성 했는지 및 합성 타입별 결과) 파싱!
		}
	}

    // -- 카드를 놓아줌 -- //
    public IEnumerator networkPostEject(string cards) {
		yield return null;
		Dictionary<string, string> networkEjectDic = new Dictionary<string, string>();
		networkEjectDic.Add("user_id", GM.GM.User.user_id.ToString());
		networkEjectDic.Add("id", cards);	// 카드 1개
		
		// The selected card is posted to card/delete; the reply is looked up but nothing is parsed
		// from it.
		yield return StartCoroutine( networkPostFunc("card/delete", networkEjectDic) );
		
		JSONNode parseText = parseTextList["card/delete"];
		
		if(!GM.getNetworkError()) {

		}
	}

	// -- 메시지 목록 가져오기 -- //
	public IEnumerator networkPostMessages() {
		Dictionary<string, string> networkMsgDic = new Dictionary<string, string>();
		networkMsgDic.Add("user_id", GM.GM.User.user_id.ToString());
		
		yield return StartCoroutine( networkPostFunc("messages", networkMsgDic) );
		
		JSONNode parseText = parseTextList["messages"];
		
		if(!GM.getNetworkError()) {
			// Replaces GM.GM.messageList; parseMessageList already orders it by id descending.
			GM.GM.messageList = parseMessageList(parseText["data"]["list"]);
		}
	}

	// -- 특정 대상에게 메시지 보내기 -- //
	public IEnumerator networkPostSendMessage(string message, string sendingID) {
		Dictionary<string, string> MessageDic = new Dictionary<string, string>();
		MessageDic.Add("user_id", GM.GM.User.user_id.ToString());
		MessageDic.Add("to_user_ids", sendingID);	// 특정 사람에게 보낼 때는 UserID만 하면됨.
		MessageDic.Add("message", message);
		
		// to_user_ids carries the target id text as given.
		yield return StartCoroutine( networkPostFunc("message", MessageDic) );
	}

	// -- 친구에게 모두 메시지 보내기 -- //
	public IEnumerator networkPostSendMessageAll(string sendMessage) {
		Dictionary<string, string> MessageDic = new Dictionary<string, string>();
		MessageDic.Add("user_id", GM.GM.User.user_id.ToString());
		MessageDic.Add("message", sendMessage);
		
		yield return StartCoroutine( networkPostFunc("messages/all", MessageDic) );
	}

	// -- 메시지 목록에서 지우기 -- //
	public IEnumerator networkPostDeleteMessage(string messageID) {
		Dictionary<string, string> MessageDic = new Dictionary<string, string>();
		MessageDic.Add("user_id", GM.GM.User.user_id.ToString());
		
		yield return StartCoroutine( networkPostFunc("message/" + messageID + "/delete", MessageDic) );
		
		if(!GM.getNetworkError()) {
			// After a successful delete the message list is fetched again. That is a nested POST
			// with its own "messages" flag, which must not still be pending.
			yield return StartCoroutine( networkPostMessages() );
		}
	}

	// -- 선물 목록 불러오기 -- //
	public IEnumerator networkGetGiftList() {
		yield return StartCoroutine( networkGetFunc(("user/" + GM.GM.User.user_id + "/gifts")) );
		JSONNode parseText = parseTextList["user/" + GM.GM.User.user_id + "/gifts"];

		if(!GM.getNetworkError()) {
			GM.GM.giftList = parseGiftList(parseText["data"]["list"]);
		}
	}

	// -- 선물 수령하기 -- //
	public IEnumerator networkPostGiftGet(string gift_id) {
		// -- gift_id가 0이면 POST gifts를 아니면 POST gift를 보냄
		JSONNode parseText;
		
		// The text "0" selects the claim-all path user/{id}/gifts with no extra fields; any other
		// value is sent as gift_id to user/{id}/gift. Each reply key follows its own request path.
		if(gift_id == "0") {									// gitf_id가 0 -- 받을 수 있는 선물 모두 받기
			yield return StartCoroutine( networkPostFunc(("user/" + GM.GM.User.user_id + "/gifts")) );
			parseText = parseTextList["user/" + GM.GM.User.user_id + "/gifts"];
		}
		else {													// gift_id 숫자를 보낸 경우 -- 수령할 선물이 있는지 없는지 체크
			Dictionary<string, string> networkGiftDic = new Dictionary<string, string>();
			networkGiftDic.Add("gift_id", gift_id);
			
			yield return StartCoroutine( networkPostFunc("user/" + GM.GM.User.user_id + "/gift", networkGiftDic) );
			parseText = parseTextList["user/" + GM.GM.User.user_id + "/gift"];
		}
		
		if(!GM.getNetworkError()) {
			
		}
	}
	
	// -- 활동 점수 정보 조회 -- //
	public IEnumerator networkGetOffice() {
		Dictionary<string, string> networkOfficeDic = new Dictionary<string, string>();
		networkOfficeDic.Add("user_id", GM.GM.User.user_id.ToString());
		
		yield return StartCoroutine( networkGetFunc("office", networkOfficeDic) );
		
		JSONNode parseText = parseTextList["office"];
		if(!GM.getNetworkError()) {
			// Only the monthly activity gain is kept from the office reply.
			GM.GM.User.activity_point_monthly = int.Parse((string) parseText["data"]["as_monthly_statistics"]["as_gain"]);
		}
	}

	// -- 인사말 변경 -- //
	public IEnumerator networkPostChangeCatchPhrase(string message) {
		yield return null;
		Dictionary<string, string> networkOfficeDic = new Dictionary<string, string>();
		networkOfficeDic.Add("user_id", GM.GM.User.user_id.ToString());
		networkOfficeDic.Add("description", message);
		
		yield return StartCoroutine( networkPostFunc("office/desc", networkOfficeDic) );
		
		JSONNode parseText = parseTextList["office/desc"];
		if(!GM.getNetworkError()) {
			// The stored catchphrase is the one the server echoes back, not the message that was
			// sent.
			GM.GM.User.office_description = (string) parseText["data"]["office_description"];
		}
	}
	
	// -- 비서 변경 -- //
	public IEnumerator networkPostChangeSecretary(string cardID) {
		yield return null;
		Dictionary<string, string> networkSecretaryDic = new Dictionary<string, string>();
		networkSecretaryDic.Add("card_id", cardID);
		
		// Posts the new secretary card id; nothing is parsed, so GM.GM.User.secretary_card changes
		// only at the next user parse.
		yield return StartCoroutine( networkPostFunc("user/" + GM.GM.User.user_id + "/secretary", networkSecretaryDic) );
		
		if(!GM.getNetworkError()) {

		}
	}

	// -- 팔로워, 팔로잉 모두 조회 -- //
	public IEnumerator networkGetFriendList() {
		yield return StartCoroutine( networkGetFunc(("user/" + GM.GM.User.user_id + "/follows")) );
		JSONNode parseText = parseTextList["user/" + GM.GM.User.user_id + "/follows"];
		
		if(!GM.getNetworkError()) {
			// Replaces GM.GM.friendList with the combined follow list.
			GM.GM.friendList = parseFriendList(parseText["data"]["list"]);
		}
	}
	
	// -- 받은 팔로우 리스트 조회 -- //
	public IEnumerator networkGetFriendReceiveList() {
		yield return StartCoroutine( networkGetFunc(("user/" + GM.GM.User.user_id + "/follows/recv")) );
		JSONNode parseText = parseTextList["user/" + GM.GM.User.user_id + "/follows/recv"];
		
		if(!GM.getNetworkError()) {
			// Received and sent follow lists both write GM.GM.followerList, so it holds whichever
			// of the two was fetched last.
			GM.GM.followerList = parseFriendList(parseText["data"]["list"]);
		}
	}
	
	// -- 보낸 팔로우 리스트 조회 -- //
	public IEnumerator networkGetFriendSendList() {
		yield return StartCoroutine( networkGetFunc(("user/" + GM.GM.User.user_id + "/follows/send")) );
		JSONNode parseText = parseTextList["user/" + GM.GM.User.user_id + "/follows/send"];
		
		if(!GM.getNetworkError()) {
			// Same target as the received list above.
			GM.GM.followerList = parseFriendList(parseText["data"]["list"]);
		}
	}
	
	// -- 친구 추천 리스트 가져오기 -- //
	public IEnumerator networkGetRecommandFriendList() {
		Dictionary<string, string> networkFriendDic = new Dictionary<string, string>();
		networkFriendDic.Add("user_id", GM.GM.User.user_id.ToString());
		
		yield return StartCoroutine( networkGetFunc("user/recommend", networkFriendDic) );
	
		JSONNode parseText = parseTextList["user/recommend"];
		
		if(!GM.getNetworkError()) {
			// Recommendations and the name search below share GM.GM.recommandFriendList; each call
			// replaces what the other stored.
			GM.GM.recommandFriendList = parseFriendList(parseText["data"]["list"]);
		}
	}

	// -- 닉네임으로 유저 검색 -- //
	public IEnumerator networkPostSearchFriend(string name) {
		yield return null;
		Dictionary<string, string> networkSearchFriend = new Dictionary<string, string>();
		networkSearchFriend.Add("user_id", GM.GM.User.user_id.ToString());
		networkSearchFriend.Add("name", name);

		yield return StartCoroutine( networkPostFunc("user/search", networkSearchFriend) );
		
		JSONNode parseText = parseTextList["user/search"];
		if(!GM.getNetworkError()) {
			// Search results replace the recommendation list.
			GM.GM.recommandFriendList = parseFriendList(parseText["data"]["list"]);
		}
	}

	// -- 프렌드 아이디에게 팔로우 등록 시도 -- // -> 상대가 확인해야함
	public IEnumerator networkPostFriendFollow(string friend_id) {
		Dictionary<string, string> networkFollowFriendDict = new Dictionary<string, string>();
		networkFollowFriendDict.Add("friend_id", friend_id.ToString());

		// Posts the follow request; the reply is not read.
		yield return StartCoroutine( networkPostFunc("user/" + GM.GM.User.user_id + "/follow", networkFollowFriendDict) );
	}

	// -- 프렌드 아이디 등록 취소 -- //
	public IEnumerator networkPostFriendDelete(string friend_id) {
		yield return null;
		Dictionary<string, string> networkDeleteFriendDict = new Dictionary<string, string>();
		networkDeleteFriendDict.Add("friend_id", friend_id.ToString());
		
		yield return StartCoroutine( networkPostFunc("user/" + GM.GM.User.user_id + "/follow/delete", networkDeleteFriendDict) );
	}

	
	// -- 요청을 보낸 펄슨 취소 -- //
	// 요청 보낸 사람을 끊고, 이후 데이터 조회시 보낸 요청 하목에는 요청을 보낸사람이 항목이 없어짐.
	// 이 함수가 called되면 POPUP를 없애야함. 다른 캔슬함수와 같이, 혹시 몰라서 하나의 함수로 놔둠.
	public IEnumerator networkPostFriendRequestRemove(string friend_id) {
		yield return null;
		Dictionary<string, string> networkRemoveFriendDict = new Dictionary<string, string>();
		networkRemoveFriendDict.Add("friend_id", friend_id.ToString());
		
		yield return StartCoroutine( networkPostFunc("user/" + GM.GM.User.user_id + "/follow/request/remove", networkRemoveFriendDict) );
	}
	
	// -- 업적 리스트 불러오기 -- //
	public IEnumerator networkGetAchievement() {
		yield return StartCoroutine( networkGetFunc(("user/" + GM.GM.User.user_id + "/achivs")) );
		JSONNode parseText = parseTextList["user/" + GM.GM.User.user_id + "/achivs"];
		
		if(!GM.getNetworkError()) {
			// Replaces GM.GM.archievementList with the list from user/{id}/achivs.
			GM.GM.archievementList = parseArchievementList(parseText["data"]["list"]);
		}
	}
	
	// -- 보상을 받을 수 있는 업적 항목에 대해 업적정보와 보상을 수령한다. -- //
	public IEnumerator networkPostAchievementReward(string code) {
		yield return StartCoroutine( networkPostFunc(("user/" + GM.GM.User.user_id + "/achivs/" + code)) );
		JSONNode parseText = parseTextList["user/" + GM.GM.User.user_id + "/achivs/" + code];
	}

	// -- 컬렉션 목록 가져오기 -- //
	public IEnumerator networkGetCollectionList() {
		Dictionary<string, string> networkCollectionDic = new Dictionary<string, string>();
		networkCollectionDic.Add("user_id", GM.GM.User.user_id.ToString());
		
		yield return StartCoroutine( networkGetFunc("office/collection", networkCollectionDic) );
		
		JSONNode parseText = parseTextList["office/collection"];
		if(!GM.getNetworkError()) {
			// parseCollectionList needs the character list from login; the scenario list comes
			// from the same reply.
			GM.GM.collectionList = parseCollectionList(parseText["data"]["list"]);
			GM.GM.scenarioList = parseScenarioList(parseText["data"]["scenario"]);
		}
	}
	
	// -- 해당 카드에 해당하는 코스튬 목록 불러오기 -- //
	public IEnumerator networkGetCostumeList(string cardId) {
		Dictionary<string, string> networkCostumeDic = new Dictionary<string, string>();
		networkCostumeDic.Add("user_id", GM.GM.User.user_id.ToString());
		networkCostumeDic.Add("user_card_id", cardId);
		
		yield return StartCoroutine( networkGetFunc("card/costumes", networkCostumeDic) );
		
		JSONNode parseText = parseTextList["card/costumes"];
		
		if(!GM.getNetworkError()) {
			// Replaces GM.GM.costumeList with the costumes for the given card.
			GM.GM.costumeList = parseCostumeList(parseText["data"]["list"]);
		}
	}
	
	// -- 지정한 코스튬의 카드 및 LEVEL에서 지정된 또 다른 코스튬으로 진화 -- // (현재 지정된 카드 ->  진화 -> 타겟카드)
	public IEnumerator networkPostCostumeChange(string currentCard, string targetCard) {
		Dictionary<string, string> networkCostumeDic = new Dictionary<string, string>();
		networkCostumeDic.Add("user_id", GM.GM.User.user_id.ToString());
		networkCostumeDic.Add("from_user_card_id", currentCard);
		networkCostumeDic.Add("to_card_id", targetCard);
		
		yield return StartCoroutine( networkPostFunc("card/envolve", networkCostumeDic) );
		
		JSONNode parseText = parseTextList["card/envolve"];
		if(!GM.getNetworkError()) {
			GM.GM.Gamedata.composedCard = new Constains.cardStruct();
			GM.GM.Gamedata.composedCard = parseCardStruct(parseText["data"]);
			
			// The evolved card replaces the CardList entry with the same id. If no card has that
			// id, FindIndex returns -1 and the indexer throws.
			int index = GM.GM.CardList.FindIndex(x => x.id == GM.GM.Gamedata.composedCard.id);
			GM.GM.CardList[index] = GM.GM.Gamedata.composedCard;
		}
	}

	// -- 아이템 구매 전, 보유한 아이템 조회 -- // 
	public IEnumerator networkGetItems() {
		yield return StartCoroutine( networkGetFunc(("user/" + GM.GM.User.user_id + "/items")) );
		JSONNode parseText = parseTextList["user/" + GM.GM.User.user_id + "/items"];

		if(!GM.getNetworkError()) {
			GM.GM.itemList = parseItemList(parseText["data"]["list"]);
		}
	}

	// -- 인게임 재화로 구매하는 유저 보유 아이템 구입  -- //
	public IEnumerator networkPostItemPurchase(string itemID, string couponID = null, string nickName = null) {
		//POST URI: /shop/{shop_item_id} - 상점에서 아이템 구매
		// coupon_id = (optional)번들아이템 구입시 쿠폰 사용
		
		Dictionary<string, string> networkItemDic = new Dictionary<string, string>();
		networkItemDic.Add("user_id", GM.GM.User.user_id.ToString());
		
		// couponID and nickName are optional; nickName goes as the generic param1 field.
		if(couponID != null)
			networkItemDic.Add("coupon_id", couponID);
		
        // 닉네임 변경시 추가됨
        if (nickName != null)
            networkItemDic.Add("param1", nickName);
		
		yield return StartCoroutine( networkPostFunc("shop/" + itemID, networkItemDic) );
		
		
		JSONNode parseText = parseTextList["shop/" + itemID];

		if(!GM.getNetworkError()) {
			// A successful purchase is followed by a fresh item list fetch, a nested GET with its
			// own flag.
			yield return StartCoroutine( networkGetItems() );
		}
	}

	// -- 유저 보유 이벤트 아이템 구입 -- //
	public IEnumerator networkPostEventItemPurchase(string itemID) {
		//POST URI: /item/event/{event_id}/{item_list_id} - 이벤트 상점에서 아이템 구매
		
		Dictionary<string, string> networkItemDic = new Dictionary<string, string>();
		networkItemDic.Add("user_id", GM.GM.User.user_id.ToString());

		// The path needs GM.GM.eventShop.id, which networkGetEventShop sets.
		yield return StartCoroutine( networkPostFunc("item/event/" + GM.GM.eventShop.id + "/" + itemID, networkItemDic) );
		
		JSONNode parseText = parseTextList["item/event/" + GM.GM.eventShop.id + "/" + itemID];

		if(!GM.getNetworkError()) {
			yield return StartCoroutine( networkGetItems() );
		}
	}

	// -- 유저 보유 아이템 사용 -- //
	public IEnumerator networkPostItemUse(string itemID, string targetID = null) {
		//POST URI: user/{user_id}/item - 아이템 사용

		// 타겟 유저가 없는 아이템을 사용하는 경우, 타겟 아이디 보내지 마시기 바랍니다
		
		Dictionary<string, string> networkItemDic = new Dictionary<string, string>();
		
		networkItemDic.Add("item_id", itemID);

		// target_id is sent only when one is given.
		if(targetID != null) {
			networkItemDic.Add("target_id", targetID);	
		}

		yield return StartCoroutine( networkPostFunc("user/" + GM.GM.User.user_id + "/item", networkItemDic) );

		JSONNode parseText = parseTextList["user/" + GM.GM.User.user_id + "/item"];
		
		if(!GM.getNetworkError()) {
			yield return StartCoroutine( networkGetItems() );			// 아이템 리스트 다시 조회해서 오기
			yield return StartCoroutine( networkGetCards() );			// 파워팩 썼으니, 카드 다시 불러옴
		}
	}
	
	// -- 상점 아이템 목록을 조회한다. -- // 
	public IEnumerator networkGetShopItem() {
		yield return StartCoroutine( networkGetFunc("shop") );
		
		JSONNode parseText = parseTextList["shop"];
		
		if(!GM.getNetworkError()) {
			// Replaces GM.GM.itemShopList, which login also fills.
			GM.GM.itemShopList = parseItemShopList(parseText["data"]["list"]);
		}
	}
	
	// -- 이벤트 상점을 조회한다. -- // 
	public IEnumerator networkGetEventShop() {
		yield return StartCoroutine( networkGetFunc("item/event") );
		
		JSONNode parseText = parseTextList["item/event"];
		
		if(!GM.getNetworkError()) {
			parseEventShop(parseText["data"]);
		}
	}

	// -- 아이템을 구매하고 즉시 사용 -- //
	public IEnumerator networkPostItemBuyNUse(string itemID) {
		Dictionary<string, string> networkItemDic = new Dictionary<string, string>();
		networkItemDic.Add("user_id", GM.GM.User.user_id.ToString());
			
		// The buy-and-use request posts to shop/immediately/{id}; nothing is refreshed afterwards.
		yield return StartCoroutine( networkPostFunc("shop/immediately/" + itemID, networkItemDic) );
		
		JSONNode parseText = parseTextList["shop/immediately/" + itemID];
		
		if(!GM.getNetworkError()) {
		}
	}

	
	// -- 스카웃 관련 네트워킹 리스트 -- //
	// -- SCOUT LIST -- //
	public IEnumerator networkGetScoutList() {
		Dictionary<string, string> getScoutListDic = new Dictionary<string, string>();
		getScoutListDic.Add("user_id", GM.GM.User.user_id.ToString());
		// getGPSData()[1] is sent as latitude and [0] as longitude.
		getScoutListDic.Add("latitude", GM.getGPSData()[1].ToString());
		getScoutListDic.Add("longitude", GM.getGPSData()[0].ToString());

		yield return StartCoroutine( networkGetFunc("cards/scout", getScoutListDic) );
		
		JSONNode parseText = parseTextList["cards/scout"];
		
		if(!GM.getNetworkError()) {
			List<Constains.scoutListStruct> scoutList = new List<Constains.scoutListStruct>();	// CARD_ID[0~n] 을 넘겨받았으니, n값만큼 반복
			
			for(int i = 0; i < parseText["data"]["list"].Count; i++) {							// 받아온 카드 리스트만큼 반복, 파싱해주면서 리스트 추가
				Constains.scoutListStruct scoutNode = new Constains.scoutListStruct();
				
				scoutNode.scout_id			= (string) parseText["data"]["list"][i]["scout_id"];
				scoutNode.img_url			= (string) parseText["data"]["list"][i]["img_url"];
				scoutNode.scout_type		= (string) parseText["data"]["list"][i]["scout_type"];
				scoutNode.color				= (string) parseText["data"]["list"][i]["color"];
				scoutNode.background		= (string) parseText["data"]["list"][i]["background"];
				scoutNode.scout_title		= (string) parseText["data"]["list"][i]["text1"];
				scoutNode.scout_desc		= (string) parseText["data"]["list"][i]["text2"];
				scoutNode.scout_cost_type	= (string) parseText["data"]["list"][i]["cost_type"];
				scoutNode.scout_cost		= int.Parse((string) parseText["data"]["list"][i]["cost"]);
				scoutNode.level_lower_bound	= int.Parse((string) parseText["data"]["list"][i]["level_lower_bound"]);
				scoutNode.level_upper_bound	= int.Parse((string) parseText["data"]["list"][i]["level_upper_bound"]);
				scoutNode.free				= int.Parse((string) parseText["data"]["list"][i]["free"]);
				scoutNode.number			= int.Parse((string) parseText["data"]["list"][i]["number"]);
				scoutNode.order				= int.Parse((string) parseText["data"]["list"][i]["order"]);
				scoutNode.bonus				= int.Parse((string) parseText["data"]["list"][i]["bonus_number"]);
			
				// An end_time of "null" becomes 0; any other value goes through long.Parse.
				if((string) parseText["data"]["list"][i]["end_time"] == "null") {
					scoutNode.end_time			= 0;
				} else {
					scoutNode.end_time			= long.Parse((string) parseText["data"]["list"][i]["end_time"]);
				}

				if(scoutNode.scout_type == "event") {
					scoutNode.scout_desc 		= (string) parseText["data"]["list"][i]["text2"];
				}
				scoutList.Add(scoutNode);
			}
			
			// Sorted by order ascending before it replaces GM.GM.scoutList.
			scoutList.Sort(delegate(Constains.scoutListStruct s1, Constains.scoutListStruct s2) { return s1.order.CompareTo(s2.order); } );
			GM.GM.scoutList = scoutList;
		}
	}

	
	// -- GET CARD WITH SCOUT LIST ----- //
	public IEnumerator networkPostScoutGetCards(string scoutID, string number, string item_id = null, string numberofitem = null) {
		Dictionary<string, string> getCardDict = new Dictionary<string, string>();
		getCardDict.Add("user_id", GM.GM.User.user_id.ToString());
		getCardDict.Add("scout_id", scoutID);
		getCardDict.Add("number", number);
		getCardDict.Add("latitude", GM.getGPSData()[1].ToString());
		getCardDict.Add("longitude", GM.getGPSData()[0].ToString());
		
		// Item fields are sent only when both item_id and numberofitem are given.
		if(item_id != null && numberofitem != null) {
			getCardDict.Add("item_id", item_id);
			getCardDict.Add("numberofitem", numberofitem);
		}
		
		yield return StartCoroutine( networkPostFunc("card", getCardDict) );

		
		JSONNode parseText = parseTextList["card"];
		
		if(!GM.getNetworkError()) {
			// free is reduced by the number drawn whenever it is positive, so free 1 with number
			// 10 leaves -9.
			if(GM.GM.Gamedata.scoutNow.free > 0) {
				GM.GM.Gamedata.scoutNow.free -= int.Parse(number);
            }					
			
			// One card per draw index. If data[i + "_type"] with quotes stripped is "FAIL", the
			// card gets card_id 0; otherwise data[i], with i as text, is parsed. For number "3"
			// the keys 0_type/0, 1_type/1 and 2_type/2 are read. Cards are appended to
			// Gamedata.newCards, which this method does not clear.
			for(int i = 0; i < int.Parse(number); i++) {													// 1~n번 뽑았느냐에 따라서, 파싱되는 숫자만큼 반복
				Constains.cardStruct newCard = new Constains.cardStruct();
				
				// 스카웃 결과가 없을 경우
                if(parseText["data"][i + "_type"].ToString().Replace("\"", string.Empty) == "FAIL")
					newCard.card_id = 0;
				else
					newCard = parseCardStruct(parseText["data"][i.ToString()]);	

				GM.GM.Gamedata.newCards.Add(newCard);
			}
			
			// 아이템 스카웃 뽑기의 경우 재화가 소모 되니 보유한 아이템 목록을 새로 고침.
			if(item_id != null) {
				// Item-based draws are followed by an item refresh.
				yield return StartCoroutine( networkGetItems() );
			}
		}
	}
		
	// -- 유닛 정보 업데이트 -- //
	public IEnumerator networkPostMakeUnit(Dictionary<int, Constains.unitStruct> unitList) {
		string api_uri = "card/unit";
		
		Dictionary<string, string> networkMakeUnitDic = new Dictionary<string, string>();
		
		networkMakeUnitDic.Add("user_id", GM.GM.User.user_id.ToString());
		
		// Set Arguments of 3 units
		string[] unit = new string[3];

		// Each slot 1 to 3 becomes "unit_id,unit_pos,name,m1,m2,m3", and a slot with no unit
		// becomes "i,0,null,0,0,0". For example, unit 2 at position 2 named A with members 11, 0
		// and 5 gives "2,2,A,11,0,5". unit[i-1] starts as null, and += on null acts like an empty
		// string.
		for(int i = 1; i <= 3; i++) {
			
			if(unitList.ContainsKey(i)) {	// Unit 3개가 만들어져있는 경우							
				unit[i-1] += unitList[i].unit_id.ToString() + ",";
				unit[i-1] += unitList[i].unit_pos.ToString() + ",";
				unit[i-1] += unitList[i].name + ",";
				unit[i-1] += unitList[i].memberList[1].ToString() + ",";
				unit[i-1] += unitList[i].memberList[2].ToString() + ",";
				unit[i-1] += unitList[i].memberList[3].ToString();
			}
			
			else {							// Unit 만들어져있지 않은 경우
				unit[i-1] = i.ToString() + ",0,null,0,0,0";
			}
		}

		networkMakeUnitDic.Add("unit1", unit[0]);
		networkMakeUnitDic.Add("unit2", unit[1]);
		networkMakeUnitDic.Add("unit3", unit[2]);
		
		yield return StartCoroutine( networkPostFunc(api_uri, networkMakeUnitDic) );
		
		JSONNode parseText = parseTextList[api_uri];
		if(!GM.getNetworkError()) {
		}

		yield return null;
	}
	
	
	// -- Main - EventAlaram - 알림 종류(투표) 출력 수 불러오기 -- //
	public IEnumerator networkGetVoteList() {
		Dictionary<string, string> voteDic = new Dictionary<string, string>();
		voteDic.Add("user_id", GM.GM.User.user_id.ToString());
		
		yield return StartCoroutine( networkGetFunc("vote", voteDic) );

		JSONNode parseText = parseTextList["vote"];
		
		if(!GM.getNetworkError()) {
			// voteStruct in GM.
			Constains.voteInfo vote = new Constains.voteInfo();
			// Builds the vote header and its item list, with description line breaks restored, and
			// replaces GM.GM.voteinfo.
			vote.vote_id						= int.Parse((string) parseText["data"]["vote_id"]);
			vote.vote_name						= (string) parseText["data"]["name"];								// name은 예약어 같은 것 이니까 _index 추가해서 구별함
			vote.vote_description 				= (string) parseText["data"]["description"];
			
			if(vote.vote_description != null) {
				vote.vote_description			= vote.vote_description.Replace("\\n", "\n");						// 서버에서 \n 문자로 대입된 문자를 개행처리 해줌
			}
			vote.vote_price						= int.Parse((string) parseText["data"]["vote_price"]); 				// 기본 가격과 투표 현황 가격이 다를 수 있어서, 변수 구분함 
			
			vote.end_time						= long.Parse((string) parseText["data"]["end_time"]);
			vote.next_refresh_time				= long.Parse((string) parseText["data"]["next_refresh_time"]);
			vote.is_end							= bool.Parse((string) parseText["data"]["is_end"]);
			vote.is_start						= bool.Parse((string) parseText["data"]["is_start"]);
			vote.vote_type 						= (string) parseText["data"]["vote_type"];

			List<Constains.voteItem> items = new List<Constains.voteItem>();
			 
			for(int i = 0; i < parseText["data"]["vote_list"].Count; i++) {
				Constains.voteItem item			= new Constains.voteItem();
				item.card_id					= int.Parse((string) parseText["data"]["vote_list"][i]["card_id"]);
				item.point						= int.Parse((string) parseText["data"]["vote_list"][i]["vote"]);
				item.ranking					= int.Parse((string) parseText["data"]["vote_list"][i]["ranking"]);
				item.user_vote					= int.Parse((string) parseText["data"]["vote_list"][i]["user_vote"]);
				item.vote_price					= int.Parse((string) parseText["data"]["vote_list"][i]["vote_price"]);

				items.Add(item);
			}
			items.Sort(delegate(Constains.voteItem it1, Constains.voteItem it2) { return it1.ranking.CompareTo(it2.ranking); } );    // 현황 순위대로 정렬

			vote.voteitems = items;
			GM.GM.voteinfo = vote;
		}
	}
	
	
	// -- 프리티 여름 투표 투표하기 -- //
	public IEnumerator networkPostVote(string vote_id, string card_id, string number) {
		Dictionary<string, string> voteDic = new Dictionary<string, string>();
		voteDic.Add("user_id", GM.GM.User.user_id.ToString());
		voteDic.Add("card_id", card_id);
		voteDic.Add("number", number);
		
		// The path is vote/{vote_id}; the reply is looked up but not parsed.
		yield return StartCoroutine( networkPostFunc("vote/" + vote_id, voteDic) );
		
		JSONNode parseText = parseTextList["vote/" + vote_id];
	}

	// -- 퀘스트 조회 -- //
	public IEnumerator networkGetQuests() {
		yield return StartCoroutine( networkGetFunc("quest/" + GM.GM.User.user_id) );
		JSONNode parseText = parseTextList["quest/" + GM.GM.User.user_id];
		
		if(!GM.getNetworkError()) {
			GM.GM.normalQuestList = parseNormalQuestList(parseText["data"]["normal"]);
			GM.GM.rareQuestList = parseRareQuestList(parseText["data"]["rare"]);
			
			// Only the first event quest is kept, and only when the event array is non-empty;
			// otherwise GM.GM.eventQuest keeps its earlier value.
			if(parseText["data"]["event"].Count > 0)
                GM.GM.eventQuest = parseEventQuest(parseText["data"]["event"][0]);
				
			GM.GM.Gamedata.rareQuestCost = int.Parse((string) parseText["data"]["rare_cost"]);
			GM.GM.Gamedata.continueCost = int.Parse((string) parseText["data"]["continue_cost"]);
			
			GM.GM.questMusicList = parseQuestMusicList(parseText["data"]["music_list"]);
		}
	}

	// -- 레어 퀘스트 결과 조회 -- //
	public IEnumerator networkGetRareQuestResult() {
		Dictionary<string, string> questDic = new Dictionary<string, string>();
		// rare_gid comes from Gamedata.rareQuestID, which has to be set before this call.
		questDic.Add("rare_gid", GM.GM.Gamedata.rareQuestID.ToString());
		
		yield return StartCoroutine( networkGetFunc("quest/result/rare/all", questDic) );
		
		JSONNode parseText = parseTextList["quest/result/rare/all"];
		
		if(!GM.getNetworkError()) {
			Constains.questStruct quest = new Constains.questStruct();
			
			quest.quest_name = (string) parseText["data"]["quest_name"];
			quest.rare_gid = int.Parse((string) parseText["data"]["rare_gid"]);
			quest.total_number = int.Parse((string) parseText["data"]["total_number"]);
			quest.partic_number = int.Parse((string) parseText["data"]["partic_number"]);
			quest.owner_id = int.Parse((string) parseText["data"]["owner"]);	
			quest.end_time = long.Parse((string) parseText["data"]["end_time"]);
			quest.music_id = int.Parse((string) parseText["data"]["music_id"]);
			quest.difficulty = int.Parse((string) parseText["data"]["difficulty"]);
			quest.gold = int.Parse((string) parseText["data"]["gold"]);
			quest.exp = int.Parse((string) parseText["data"]["exp"]);
			quest.clear_score = int.Parse((string) parseText["data"]["clear_score"]);
			quest.score = int.Parse((string) parseText["data"]["total_score"]);
			quest.rewardB = int.Parse((string) parseText["data"]["rewardB"]);
			quest.rewardA = int.Parse((string) parseText["data"]["rewardA"]);
			quest.rewardS = int.Parse((string) parseText["data"]["rewardS"]);
			quest.rewardB_type = (string) parseText["data"]["rewardB_type"];
			quest.rewardA_type = (string) parseText["data"]["rewardA_type"];
			quest.rewardS_type = (string) parseText["data"]["rewardS_type"];
			// A "null" rank becomes "F", and the result is upper-cased; T, P and V are read with
			// upper-case keys in this reply.
			quest.rank = (string) parseText["data"]["rank"];
			
			if(quest.rank == "null")
				quest.rank = "F";
			
			quest.rank = quest.rank.ToUpper();
			
			quest.t = float.Parse((string) parseText["data"]["T"]);
			quest.p = float.Parse((string) parseText["data"]["P"]);
			quest.v = float.Parse((string) parseText["data"]["V"]);
			
			// QUEST USER LIST PARSING
			List<Constains.questUserStruct> users = new List<Constains.questUserStruct>();
			for(int i = 0; i < parseText["data"]["user_list"].Count; i++) {
				Constains.questUserStruct user = new Constains.questUserStruct();
				user.name = (string) parseText["data"]["user_list"][i]["name"];
				user.representative_card = (string) parseText["data"]["user_list"][i]["representative_card"];
				user.user_id = int.Parse((string) parseText["data"]["user_list"][i]["user_id"]);
				user.score = int.Parse((string) parseText["data"]["user_list"][i]["score"]);
				users.Add(user);
			}
			
			users.Sort(delegate(Constains.questUserStruct user1, Constains.questUserStruct user2) { return user1.user_id.CompareTo(user2.user_id); } );		// 유저 아이디로 소팅
			
			// 소팅된 리스트에서 '방장' 을 0번 인덱스로 옯겨줌 (다른 유저 정보를 순서 상관없이 차지하고 있기 때문에 한번 해줄 필요가 있음)
			int ownerIndex = users.FindIndex(x => x.user_id == quest.owner_id);
			
			// The owner is swapped into slot 0 after the sort by user_id. Ids [3, 5, 8] with owner
			// 8 become [8, 5, 3], because the former first user takes the owner's old slot. If the
			// owner is missing from user_list, FindIndex returns -1 and users[-1] throws.
			Constains.questUserStruct swapData = users[ownerIndex];
			users[ownerIndex] = users[0];	// 방장을 앞으로 옮겨주고
			users[0] = swapData;			// 원상태로 변경함
			
			quest.userList = users;
			
			GM.GM.Gamedata.nowRareQuest = quest;
		}
	}

	// -- 일반 퀘스트 플레이 -- //
	public IEnumerator networkPostPlayNormalQuest(string unitid, string musicid) {
		yield return null;
		
		Dictionary<string, string> normalQuestDic = new Dictionary<string, string>();
		normalQuestDic.Add("user_id", GM.GM.User.user_id.ToString());
		normalQuestDic.Add("unit_id", unitid);
		normalQuestDic.Add("music_id", musicid);
		// normal_id comes from Gamedata.nowNormalQuest, which has to be chosen before this call.
		normalQuestDic.Add("normal_id", GM.GM.Gamedata.nowNormalQuest.normal_id.ToString());
		
		yield return StartCoroutine( networkPostFunc("quest/play/normal", normalQuestDic) );
		
		JSONNode parseText = parseTextList["quest/play/normal"];
		
		if(!GM.getNetworkError()) {
			// On success the stage and the rare/event flags are set, and then the card list is
			// reloaded with a nested GET.
			GM.GM.Gamedata.nowPlayStage			= parseStageData(parseText["data"]);
			GM.GM.Gamedata.isRareStage = false;
			GM.GM.Gamedata.isEventStage = false;
			yield return StartCoroutine( networkGetCards() );
		}
	}

	// -- 일반 퀘스트 결과 조회 -- //
	public IEnumerator networkPostQuestResultNormal(string score, string perfect, string great, string good, string bad, string isFullCombo) {
		Dictionary<string, string> resultDic = new Dictionary<string, string>();
		resultDic.Add("user_id", GM.GM.User.user_id.ToString());
		resultDic.Add("score", score);
		resultDic.Add("perfect", perfect);
		resultDic.Add("great", great);
		resultDic.Add("good", good);
		resultDic.Add("bad", bad);
		resultDic.Add("full_combo", isFullCombo);
		
		int isFullInt = 0;
		
		// The hash text joins user id, score, the four judgement counts, and 1 or 0 for full combo
		// with no separators. User 7, score 1000, counts 50, 3, 1, 0 and "True" give
		// "71000503101". Only the exact text "True" counts as 1; full_combo itself is sent as
		// given.
		if(isFullCombo == "True") {
			isFullInt = 1;
		}
		
		resultDic.Add("hash", CommonFunc.GetMd5Hash(GM.GM.User.user_id.ToString() + score + perfect + great + good + bad + isFullInt.ToString()));
		
		// The hash goes into the encrypted payload; with encryptedConnect the plain fields, hash
		// included, are then cleared.
		string encryptedString = encrypteNetworkValue(resultDic);
		
		if(encryptedConnect) {
			resultDic.Clear();
		}
		
		resultDic.Add("encryptedString"	, encryptedString);
		
		yield return StartCoroutine( networkPostFunc("quest/result/normal", resultDic) );
		
		JSONNode parseText = parseTextList["quest/result/normal"];
		
		if(!GM.getNetworkError()) {
			// The existing questResult is read, updated and written back at the end. When success
			// is false only success changes, and every other field keeps its earlier value.
			Constains.questResultStruct result = GM.GM.Gamedata.questResult;
			
			result.success = bool.Parse((string) parseText["data"]["success"]);
            
			if(result.success) {
				// The rare flag is read only in the normal-quest result.
				result.rare				= bool.Parse((string) parseText["data"]["rare"]);
				result.user_levelup		= bool.Parse((string) parseText["data"]["user_levelup"]);
				result.unit_levelup		= bool.Parse((string) parseText["data"]["unit_levelup"]);
				result.unit_after		= parseUnitStruct(parseText["data"]["unit_after"]);
				result.cardlist_after	= new List<Constains.cardStruct>();
                
                // (카드) 합성 완료 후 -> (유닛) 퀘스트 결과 파싱
				for(int i = 0; i < parseText["data"]["unit_after"]["card_list"].Count; i++) {
					result.cardlist_after.Add(parseCardStruct(parseText["data"]["unit_after"]["card_list"][i]));
				}
				
				result.gold				= int.Parse((string) parseText["data"]["gold"]);
				result.exp				= int.Parse((string) parseText["data"]["exp"]);
				result.sc				= int.Parse((string) parseText["data"]["sc"]);
				result.clear_score		= int.Parse((string) parseText["data"]["questMusic"]["clear_score"]);
				
				// 퀘스트 보상 항목 파싱
				result.rewards			= new List<Constains.questResultReward>();
				
				for(int i = 0; i < parseText["data"]["reward_list"].Count; i++) {
					Constains.questResultReward rewardNode = new Constains.questResultReward();
					
					rewardNode.id = (string) parseText["data"]["reward_list"][i]["reward_id"];
					rewardNode.type = (string) parseText["data"]["reward_list"][i]["reward_type"];
					rewardNode.special = bool.Parse((string) parseText["data"]["reward_list"][i]["special"]);
					
					result.rewards.Add(rewardNode);
				}
				
				// 이 퀘스트를 수행하기 이전까지의 유저 정보, 수행 이후의 유저 정보
				result.user_before			= new Constains.user();
				result.user_after			= new Constains.user();
				
				result.user_before.level		= int.Parse((string) parseText["data"]["user_before"]["level"]);
				result.user_before.max_card_count	= int.Parse((string) parseText["data"]["user_before"]["max_card_count"]);
				result.user_before.maxap		= int.Parse((string) parseText["data"]["user_before"]["max_action_point"]);
				result.user_before.maxsc		= int.Parse((string) parseText["data"]["user_before"]["max_scouting_point"]);
				
				result.user_after.level			= int.Parse((string) parseText["data"]["user_after"]["level"]);
				result.user_after.max_card_count	= int.Parse((string) parseText["data"]["user_after"]["max_card_count"]);
				result.user_after.maxap			= int.Parse((string) parseText["data"]["user_after"]["max_action_point"]);
				result.user_after.maxsc			= int.Parse((string) parseText["data"]["user_after"]["max_scouting_point"]);
				
				// Rank comes from data.rank here and is stored without any null mapping.
				result.rank				= (string) parseText["data"]["rank"];
			}
			
			GM.GM.Gamedata.questResult = result;
		}
		
		yield return null;
	}

	// -- 레어 퀘스트 플레이 -- //
	public IEnumerator networkPostPlayRareQuest(string unitid) {
		Dictionary<string, string> rareQuestDic = new Dictionary<string, string>();
		rareQuestDic.Add("user_id", GM.GM.User.user_id.ToString());
		rareQuestDic.Add("unit_id", unitid);
		// rare_gid comes from Gamedata.nowRareQuest, set by networkGetRareQuestResult or
		// networkPostRareQuestReceive.
		rareQuestDic.Add("rare_gid", GM.GM.Gamedata.nowRareQuest.rare_gid.ToString());
		
		yield return StartCoroutine( networkPostFunc("quest/play/rare", rareQuestDic) );
		
		JSONNode parseText = parseTextList["quest/play/rare"];
		
		if(!GM.getNetworkError()) {
			GM.GM.Gamedata.nowPlayStage = parseStageData(parseText["data"]);
			GM.GM.Gamedata.isRareStage = true;
			GM.GM.Gamedata.isEventStage = false;
			yield return StartCoroutine( networkGetCards() );
		}
	}

	// -- 레어 퀘스트 결과 조회 -- //
	public IEnumerator networkPostQuestResultRare(string score, string perfect, string great, string good, string bad, string isFullCombo) {
		Dictionary<string, string> resultDic = new Dictionary<string, string>();
		resultDic.Add("user_id", GM.GM.User.user_id.ToString());
		resultDic.Add("score", score);
		resultDic.Add("perfect", perfect);
		resultDic.Add("great", great);
		resultDic.Add("good", good);
		resultDic.Add("bad", bad);
		resultDic.Add("full_combo", isFullCombo);
		
		int isFullInt = 0;
		
		if(isFullCombo == "True")
			isFullInt = 1;

		// Same hash and payload scheme as the normal result.
		resultDic.Add("hash", CommonFunc.GetMd5Hash(GM.GM.User.user_id.ToString() + score + perfect + great + good + bad + isFullInt.ToString()));
		string encryptedString = encrypteNetworkValue(resultDic);
		
		if(encryptedConnect) {
			resultDic.Clear();
		}
		
		resultDic.Add("encryptedString"	, encryptedString);
		
		yield return StartCoroutine( networkPostFunc("quest/result/rare", resultDic) );
		
		JSONNode parseText = parseTextList["quest/result/rare"];
		
		if(!GM.getNetworkError()) {
			Constains.questResultStruct result = GM.GM.Gamedata.questResult;
			
			result.success = bool.Parse((string) parseText["data"]["success"]);
			
			if(result.success) {
				result.user_levelup		= bool.Parse((string) parseText["data"]["user_levelup"]);
				result.unit_levelup		= bool.Parse((string) parseText["data"]["unit_levelup"]);
				result.unit_after		= parseUnitStruct(parseText["data"]["unit_after"]);
				result.cardlist_after	= new List<Constains.cardStruct>();
				
				// (유닛) 퀘스트 결과 파싱
				for(int i = 0; i < parseText["data"]["unit_after"]["card_list"].Count; i++) {
					result.cardlist_after.Add(parseCardStruct(parseText["data"]["unit_after"]["card_list"][i]));
				}
				
				result.gold				= int.Parse((string) parseText["data"]["gold"]);
				result.exp				= int.Parse((string) parseText["data"]["exp"]);
				result.sc				= int.Parse((string) parseText["data"]["sc"]);
				result.clear_score		= int.Parse((string) parseText["data"]["questMusic"]["clear_score"]);
				
				// 퀘스트 보상 항목 파싱
				result.rewards			= new List<Constains.questResultReward>();
				
				for(int i = 0; i < parseText["data"]["reward_list"].Count; i++) {
					Constains.questResultReward rewardNode = new Constains.questResultReward();
					
					rewardNode.id		= (string) parseText["data"]["reward_list"][i]["reward_id"];
					rewardNode.type		= (string) parseText["data"]["reward_list"][i]["reward_type"];
					rewardNode.special	= bool.Parse((string) parseText["data"]["reward_list"][i]["special"]);
					
					result.rewards.Add(rewardNode);
				}
				
				// 이 퀘스트를 수행하기 이전까지의 유저 정보, 수행 이후의 유저 정보
				result.user_before			= new Constains.user();
				result.user_after			= new Constains.user();
				
				result.user_before.level	= int.Parse((string) parseText["data"]["user_before"]["level"]);
				result.user_before.max_card_count	= int.Parse((string) parseText["data"]["user_before"]["max_card_count"]);
				result.user_before.maxap	= int.Parse((string) parseText["data"]["user_before"]["max_action_point"]);
				result.user_before.maxsc	= int.Parse((string) parseText["data"]["user_before"]["max_scouting_point"]);
				
				result.user_after.level		= int.Parse((string) parseText["data"]["user_after"]["level"]);
				result.user_after.max_card_count	= int.Parse((string) parseText["data"]["user_after"]["max_card_count"]);
				result.user_after.maxap		= int.Parse((string) parseText["data"]["user_after"]["max_action_point"]);
				result.user_after.maxsc		= int.Parse((string) parseText["data"]["user_after"]["max_scouting_point"]);
				
				// Rank comes from user_rank, with "null" mapped to "F" but no upper-casing.
				result.rank					= (string) parseText["data"]["user_rank"];
				
				if(result.rank == "null")
					result.rank = "F";
			}
			
			GM.GM.Gamedata.questResult = result;
		}
		
		yield return null;
	}

	// -- 레어 퀘스트 보상 수령 -- //
	public IEnumerator networkPostRareQuestReceive(string gid) {
		Dictionary<string, string> rareQuestDic = new Dictionary<string, string>();
		rareQuestDic.Add("user_id", GM.GM.User.user_id.ToString());
		rareQuestDic.Add("rare_gid", gid);
		
		yield return StartCoroutine( networkPostFunc("quest/result/rare/receive", rareQuestDic) );
		
		JSONNode parseText = parseTextList["quest/result/rare/receive"];
		
		if(!GM.getNetworkError()) {
			GM.GM.Gamedata.next_quest = (string) parseText["data"]["next_quest"];
			GM.GM.Gamedata.next_quest.ToLower();
			Constains.questStruct quest = new Constains.questStruct();
			
			// before_rare_quest describes the quest just rewarded and becomes nowRareQuest. Its
			// rank gets the same null-to-F mapping and upper-casing as in
			// networkGetRareQuestResult.
			quest.quest_name			= (string) parseText["data"]["before_rare_quest"]["quest_name"];
			quest.rare_gid				= int.Parse((string) parseText["data"]["before_rare_quest"]["rare_gid"]);
			quest.total_number			= int.Parse((string) parseText["data"]["before_rare_quest"]["total_number"]);
			quest.partic_number			= int.Parse((string) parseText["data"]["before_rare_quest"]["partic_number"]);
			quest.owner_id				= int.Parse((string) parseText["data"]["before_rare_quest"]["owner"]);
			quest.end_time				= long.Parse((string) parseText["data"]["before_rare_quest"]["end_time"]);
			quest.music_id				= int.Parse((string) parseText["data"]["before_rare_quest"]["music_id"]);
			quest.difficulty			= int.Parse((string) parseText["data"]["before_rare_quest"]["difficulty"]);
			quest.gold					= int.Parse((string) parseText["data"]["before_rare_quest"]["gold"]);
			quest.exp					= int.Parse((string) parseText["data"]["before_rare_quest"]["exp"]);
			quest.clear_score			= int.Parse((string) parseText["data"]["before_rare_quest"]["clear_score"]);
			quest.score					= int.Parse((string) parseText["data"]["before_rare_quest"]["total_score"]);
			quest.rewardB				= int.Parse((string) parseText["data"]["before_rare_quest"]["rewardB"]);
			quest.rewardA				= int.Parse((string) parseText["data"]["before_rare_quest"]["rewardA"]);
			quest.rewardS				= int.Parse((string) parseText["data"]["before_rare_quest"]["rewardS"]);
			quest.rewardB_type			= (string) parseText["data"]["before_rare_quest"]["rewardB_type"];
			quest.rewardA_type			= (string) parseText["data"]["before_rare_quest"]["rewardA_type"];
			quest.rewardS_type			= (string) parseText["data"]["before_rare_quest"]["rewardS_type"];
			quest.rank					= (string) parseText["data"]["before_rare_quest"]["group_rank"];
			
			if(quest.rank == "null") {
				quest.rank = "F";
			}
			
			quest.rank = quest.rank.ToUpper();
			
			quest.t						= float.Parse((string) parseText["data"]["before_rare_quest"]["t"]);
			quest.p						= float.Parse((string) parseText["data"]["before_rare_quest"]["p"]);
			quest.v						= float.Parse((string) parseText["data"]["before_rare_quest"]["v"]);
			
			GM.GM.Gamedata.nowRareQuest = quest;
		}
	}

	// -- 경골 화면으로 나갈 때, API 호출 -- //
	public IEnumerator networkPostQuestContinue() {
		Dictionary<string, string> QuestDic = new Dictionary<string, string>();
		QuestDic.Add("user_id", GM.GM.User.user_id.ToString());
		
		// Posts to quest/play/continue; the reply is looked up but not parsed.
		yield return StartCoroutine( networkPostFunc("quest/play/continue", QuestDic) );
		
		JSONNode parseText = parseTextList["quest/play/continue"];
		
		if(!GM.getNetworkError()) {
		}
	}

	// -- 이벤트 퀘스트 정보 조회 -- //
	public IEnumerator networkPostEventResultAll(string eventid) {
		Dictionary<string, string> QuestDic = new Dictionary<string, string>();
		QuestDic.Add("user_id", GM.GM.User.user_id.ToString());
		QuestDic.Add("event_quest_id", eventid);
		
		yield return StartCoroutine( networkGetFunc("quest/result/event/all", QuestDic) );
		
		JSONNode parseText = parseTextList["quest/result/event/all"];

		if(!GM.getNetworkError()) {
			CommonFunc.DebugLOG(parseText);
			Constains.questStruct quest = new Constains.questStruct();
			
			quest.quest_name = (string) parseText["data"]["quest_name"];
			quest.description = (string) parseText["data"]["description"];
			quest.measure = (string) parseText["data"]["measure"];
			quest.icon_img = (string) parseText["data"]["icon_img"];
			quest.banner_img = (string) parseText["data"]["banner_img"];
			quest.event_id = int.Parse((string) parseText["data"]["event_quest_id"]);
			
			quest.end_time = long.Parse((string) parseText["data"]["end_time"]);
			quest.next_refresh_time = long.Parse((string) parseText["data"]["next_refresh_time"]);
			
			quest.music_id = int.Parse((string) parseText["data"]["music_id"]);
			quest.difficulty = int.Parse((string) parseText["data"]["difficulty"]);
			quest.gold = int.Parse((string) parseText["data"]["gold"]);
			quest.exp = int.Parse((string) parseText["data"]["exp"]);
			
			// The event score comes from the point field, for the quest itself and for each high
			// ranker.
			quest.score = int.Parse((string) parseText["data"]["point"]);
			
			quest.t = float.Parse((string) parseText["data"]["T"]);
			quest.p = float.Parse((string) parseText["data"]["P"]);
			quest.v = float.Parse((string) parseText["data"]["V"]);
			
			quest.isEnd = bool.Parse((string) parseText["data"]["end"]);
			
			// QUEST USER LIST PARSING
			List<Constains.questUserStruct> users = new List<Constains.questUserStruct>();
			for(int i = 0; i < parseText["data"]["high_ranker"].Count; i++) {
				Constains.questUserStruct user = new Constains.questUserStruct();
				
				user.name = (string) parseText["data"]["high_ranker"][i]["name"];
				user.representative_card = (string) parseText["data"]["high_ranker"][i]["representative_card"];
				user.user_id = int.Parse((string) parseText["data"]["high_ranker"][i]["user_id"]);
				user.score = int.Parse((string) parseText["data"]["high_ranker"][i]["point"]);
				
				users.Add(user);
			}
			
			users.Sort(delegate(Constains.questUserStruct user1, Constains.questUserStruct user2) { return user1.ranking.CompareTo(user2.ranking); } );		// 유저 랭킹으로 소팅
			
			quest.userList = users;
			
			Constains.questUserStruct myRank = new Constains.questUserStruct();
			
			// The user's own rank is kept apart from the high_ranker list, in quest.myRank.
			myRank.name = (string) parseText["data"]["my_rank"]["name"];
			myRank.ranking = int.Parse((string) parseText["data"]["my_rank"]["ranking"]);
			myRank.score = int.Parse((string) parseText["data"]["my_rank"]["point"]);
			myRank.representative_card = (string) parseText["data"]["my_rank"]["representative_card"];
			
			quest.myRank = myRank;
			
			GM.GM.Gamedata.nowEventQuest = quest;
		}
	}

	// -- 이벤트 퀘스트 플레이 -- //
	public IEnumerator networkPostPlayEventQuest(string unitid) {
		Dictionary<string, string> rareQuestDic = new Dictionary<string, string>();
		rareQuestDic.Add("user_id", GM.GM.User.user_id.ToString());
		rareQuestDic.Add("unit_id", unitid);
		// event_quest_id comes from Gamedata.nowEventQuest, which networkPostEventResultAll sets.
		rareQuestDic.Add("event_quest_id", GM.GM.Gamedata.nowEventQuest.event_id.ToString());
		
		yield return StartCoroutine( networkPostFunc("quest/play/event", rareQuestDic) );
		
		JSONNode parseText = parseTextList["quest/play/event"];
		
		if(!GM.getNetworkError()) {
			GM.GM.Gamedata.nowPlayStage = parseStageData(parseText["data"]);
			GM.GM.Gamedata.isEventStage = true;
			GM.GM.Gamedata.isRareStage = false;
			yield return StartCoroutine( networkGetCards() );
		}
	}

	// -- 이벤트 퀘스트 결과 조회 -- //
	public IEnumerator networkPostQuestResultEvent(string score, string perfect, string great, string good, string bad, string isFullCombo) {
		Dictionary<string, string> resultDic = new Dictionary<string, string>();

		resultDic.Add("user_id", GM.GM.User.user_id.ToString());
		resultDic.Add("score", score);
		resultDic.Add("perfect", perfect);
		resultDic.Add("great", great);
		resultDic.Add("good", good);
		resultDic.Add("bad", bad);
		resultDic.Add("full_combo", isFullCombo);
		
		int isFullInt = 0;
		
		if(isFullCombo == "True") {
			isFullInt = 1;
		}
		
		// Same hash and payload scheme as the normal and rare results.
		resultDic.Add("hash", CommonFunc.GetMd5Hash(GM.GM.User.user_id.ToString() + score + perfect + great + good + bad + isFullInt.ToString()));
	
		string encryptedString = encrypteNetworkValue(resultDic);
		
		if(encryptedConnect) {
			resultDic.Clear();
		}
		
		resultDic.Add("encryptedString" , encryptedString);
		
		yield return StartCoroutine( networkPostFunc("quest/result/event" , resultDic) );
		
		JSONNode parseText = parseTextList["quest/result/event"];
		
		if(!GM.getNetworkError()) {
			Constains.questResultStruct result = GM.GM.Gamedata.questResult;
			result.success = bool.Parse((string) parseText["data"]["success"]);
			
			if(result.success) {
				result.user_levelup		= bool.Parse((string) parseText["data"]["user_levelup"]);
				result.unit_levelup		= bool.Parse((string) parseText["data"]["unit_levelup"]);
				result.unit_after		= parseUnitStruct(parseText["data"]["unit_after"]);
				result.cardlist_after	= new List<Constains.cardStruct>();
				
				// (유닛) 퀘스트 결과 파싱 ---- Unit <Card List> 부분을 파싱합니다.
				for(int i = 0; i < parseText["data"]["unit_after"]["card_list"].Count; i++) {
					result.cardlist_after.Add(parseCardStruct(parseText["data"]["unit_after"]["card_list"][i]));
				}
				
				result.gold				= int.Parse((string) parseText["data"]["gold"]);
				result.exp				= int.Parse((string) parseText["data"]["exp"]);
				result.sc				= int.Parse((string) parseText["data"]["sc"]);
				// As in the other result calls, the clear score comes from the nested questMusic
				// object.
				result.clear_score		= int.Parse((string) parseText["data"]["questMusic"]["clear_score"]);
				
				// 퀘스트 보상 항목 파싱 ----  reward_list를 받습니다.
				result.rewards			= new List<Constains.questResultReward>();
				
				for(int i = 0; i < parseText["data"]["reward_list"].Count; i++) {
					Constains.questResultReward rewardNode = new Constains.questResultReward();
					
					rewardNode.id		= (string) parseText["data"]["reward_list"][i]["reward_id"];
					rewardNode.type		= (string) parseText["data"]["reward_list"][i]["reward_type"];
					rewardNode.special	= bool.Parse((string) parseText["data"]["reward_list"][i]["special"]);
					
					result.rewards.Add(rewardNode);
				}
				
				// 이 퀘스트를 수행하기 이전까지의 유저 정보, 수행 이후의 유저 정보 -- user_before와 user_after 를 받습니다.
				result.user_before				= new Constains.user();
				result.user_after				= new Constains.user();
				
				result.user_before.level		= int.Parse((string) parseText["data"]["user_before"]["level"]);
				result.user_before.max_card_count	= int.Parse((string) parseText["data"]["user_before"]["max_card_count"]);
				result.user_before.maxap		= int.Parse((string) parseText["data"]["user_before"]["max_action_point"]);
				result.user_before.maxsc		= int.Parse((string) parseText["data"]["user_before"]["max_scouting_point"]);
				
				result.user_after.level			= int.Parse((string) parseText["data"]["user_after"]["level"]);
				result.user_after.max_card_count	= int.Parse((string) parseText["data"]["user_after"]["max_card_count"]);
				result.user_after.maxap			= int.Parse((string) parseText["data"]["user_after"]["max_action_point"]);
				result.user_after.maxsc			= int.Parse((string) parseText["data"]["user_after"]["max_scouting_point"]);
				
				result.rank						= (string) parseText["data"]["user_rank"];
				
				if(result.rank == "null")
					result.rank = "F";
			}
			
			GM.GM.Gamedata.questResult = result;
		}
		
		yield return null;
	}

	// -- Loading画面 - VOICE리스트 다운 -- //
	// networkGetLoading을 하면 기본적으로 voice 0(not include) 항목이 들어오기 때문에 이를 방지하기 위해 
	// 이 함수에서 CG 및 voice 1(include) 항목을 조회합니다.
	public IEnumerator networkGetVoice(string condition = "0") {
		// condition defaults to "0" and is sent as a query parameter.
		Dictionary<string, string> voiceDic = new Dictionary<string, string>();
		voiceDic.Add("condition", condition);
		
		yield return StartCoroutine( networkGetFunc("loading/voice", voiceDic) );
		
		JSONNode parseText = parseTextList["loading/voice"];
		
		if(!GM.getNetworkError()) {
			List<Constains.assetFileStruct> assetList = new List<Constains.assetFileStruct>();
			
			for(int i = 0; i < parseText["data"]["voice"].Count; i++) {
				Constains.assetFileStruct assetNode = new Constains.assetFileStruct();
				
				assetNode.url		= (string) parseText["data"]["voice"][i]["url"];
				assetNode.name		= (string) parseText["data"]["voice"][i]["name"];
				assetNode.size		= int.Parse((string) parseText["data"]["voice"][i]["size"]);
				assetNode.checksum	= (string) parseText["data"]["voice"][i]["checksum"];
				
				assetList.Add(assetNode);
			}
			
			// The voice list replaces GM.GM.assetDownloadList rather than extending the list from
			// networkGetLoading.
			GM.GM.assetDownloadList = assetList;
		}
	}

	// -- 대화 정보 불러오기 -- //
	public IEnumerator networkGetConversation(int user_card_id) {
		Dictionary<string, string> conversationDic = new Dictionary<string, string>();
		conversationDic.Add("user_id", GM.GM.User.user_id.ToString());
		conversationDic.Add("user_card_id", user_card_id.ToString());

		yield return StartCoroutine( networkGetFunc("conversation", conversationDic) );

		JSONNode parseText = parseTextList["conversation"];

		if(!GM.getNetworkError()) {
			// 가장 작은 번호에 있는 scene 만 InGameManager로 값을 대입시킴
 			for(int i = 0; i < parseText["data"]["list"].Count; i++) {
				// Picks the first scene_id that differs from beforeScene, or the very first one
				// when beforeScene is null or empty. For example, list [s1, s2, s3] with
				// beforeScene s1 selects s2. If every entry equals beforeScene, scene stays as it
				// was.
				string newScene = (string) parseText["data"]["list"][i]["scene_id"];
				if(GM.GM.conversation.beforeScene == null || GM.GM.conversation.beforeScene == string.Empty) {		// 빈 문자열 or 널 체크. // 널이나 empty 빈값으로 체크함
					GM.GM.conversation.scene = newScene;
					GM.GM.conversation.beforeScene = newScene;
					break;																	// 찾았으니 빠져나옴
				}
				
				else {
					if(GM.GM.conversation.beforeScene == newScene) {						// 이전과 일치하면 다음 번호를 검색
						continue;
					}
					
					else {																	// 새 번호 검색 - 이번엔 대상 나무에서 뽑은 대화임
						GM.GM.conversation.scene = newScene;
						GM.GM.conversation.beforeScene = newScene;
						break;
					}
				}
			}			
		}
	}

	// -- 대상 카드와 대화 -- //
	public IEnumerator networkPostConversation(string sceneID, string selection) {	// 처음 SceneID는 0으로 들어옴
		Dictionary<string, string> conversationDic = new Dictionary<string, string>();
		conversationDic.Add("user_id", GM.GM.User.user_id.ToString());
		conversationDic.Add("user_card_id", GM.GM.Gamedata.now_select_card.ToString());
		// scene_id comes from GM.GM.conversation.scene, and the card id from
		// Gamedata.now_select_card.
		conversationDic.Add("scene_id", GM.GM.conversation.scene);
		conversationDic.Add("selection", selection);
		
		yield return StartCoroutine( networkPostFunc("conversation", conversationDic) );
		
		JSONNode parseText = parseTextList["conversation"];
		
		if(!GM.getNetworkError()) {
			Constains.cardStruct cardNode = parseCardStruct(parseText["data"]);
			
			// The updated card replaces the CardList entry with the same id. The card must already
			// be in the list, because a FindIndex result of -1 makes the indexer throw.
			int index = GM.GM.CardList.FindIndex( x => x.id == cardNode.id);
			GM.GM.CardList[index] = cardNode;
		}
	}

	// -- 뉴스 요청 -- //
	public IEnumerator networkGetNews() {
		yield return StartCoroutine( networkGetFunc("news") );
		
		JSONNode parseText = parseTextList["news"];
		
		if(!GM.getNetworkError()) {
			List<Constains.newsStruct> news = new List<Constains.newsStruct>();
			
			for(int i = 0; i < parseText["data"]["list"].Count; i++) {
				Constains.newsStruct temp = new Constains.newsStruct();

				temp.order				= int.Parse((string) parseText["data"]["list"][i]["order"]);
				temp.news_title			= (string) parseText["data"]["list"][i]["news_title"];
				temp.news_asset			= (string) parseText["data"]["list"][i]["news_asset"];
				temp.news_frocks		= (string) parseText["data"]["list"][i]["news_frocks"];

				news.Add(temp);
			}
			
			// Sorted by order ascending before it replaces GM.GM.newsList.
			news.Sort(delegate(Constains.newsStruct news1, Constains.newsStruct news2) { return news1.order.CompareTo(news2.order); } );
			
			GM.GM.newsList = news;
		}
	}

	// -- 쿠폰 요청 -- //
	public IEnumerator networkGetCoupon() {
		yield return StartCoroutine( networkGetFunc("user/" + GM.GM.User.user_id + "/coupon") );
		
		JSONNode parseText = parseTextList["user/" + GM.GM.User.user_id + "/coupon"];
		
		if(!GM.getNetworkError()) {
			List<Constains.couponStruct> coupons = new List<Constains.couponStruct>();
			
			for(int i = 0; i < parseText["data"]["list"].Count; i++) {
				Constains.couponStruct temp = new Constains.couponStruct();

				temp.coupon_id				= int.Parse((string) parseText["data"]["list"][i]["id"]);
				temp.coupon_description			= (string) parseText["data"]["list"][i]["coupon_description"];
				
				// Each backslash followed by n in the description becomes a line break, as in the
				// other text fields.
				if(temp.coupon_description != null) {	// Check Enter
					temp.coupon_description = temp.coupon_description.Replace("\\n", "\n");
				}

				temp.type				= (string) parseText["data"]["list"][i]["type"];
				temp.effect				= int.Parse((string) parseText["data"]["list"][i]["effect"]);
				temp.qty				= int.Parse((string) parseText["data"]["list"][i]["qty"]);

				coupons.Add(temp);
			}
			
			GM.GM.couponList = coupons;
		}
	}

	// -- 경매 정보 불러오기 -- // 
	public IEnumerator networkGetAuction() {
		Dictionary<string, string> auctionDic = new Dictionary<string, string>();
		auctionDic.Add("user_id", GM.GM.User.user_id.ToString());
		
		yield return StartCoroutine( networkGetFunc("auction", auctionDic) );
		
		JSONNode parseText = parseTextList["auction"];
		
		if(!GM.getNetworkError()) {
			parseAuction(parseText["data"]);
			// The bid lookup runs after parseAuction because its path needs the new
			// auctionInfo.id.
			yield return StartCoroutine(networkGetAuctionBidUser());		// 해당 함수에서 경매 입찰 정보 한번 불러줘야함.
		}
	}

	// -- 경매에 입찰하기 -- //
	public IEnumerator networkPostAuctionBidding(string biddingPrice) {
		Dictionary<string, string> auctionDic = new Dictionary<string, string>();
		auctionDic.Add("user_id", GM.GM.User.user_id.ToString());
		auctionDic.Add("bidding_price", biddingPrice);

		yield return StartCoroutine( networkPostFunc("auction/" + GM.GM.auctionInfo.id, auctionDic) );

		JSONNode parseText = parseTextList["auction/" + GM.GM.auctionInfo.id];

		if(!GM.getNetworkError()) {
			// After a successful bid the user's own bid is reloaded through the same lookup.
			yield return StartCoroutine(networkGetAuctionBidUser());		// 해당 함수에서 경매 입찰 정보 한번 불러줘야함.
		}
	}

	// -- 내가 입찰한 경매 데이터 불러오기 -- // 
	public IEnumerator networkGetAuctionBidUser() {
		yield return StartCoroutine( networkGetFunc("auction/" + GM.GM.auctionInfo.id + "/user/" + GM.GM.User.user_id) );

		JSONNode parseText = parseTextList["auction/" + GM.GM.auctionInfo.id + "/user/" + GM.GM.User.user_id];

		if(!GM.getNetworkError()) {
			// The user's own entry is looked up among the bidders, and the branch treats a user_id
			// of 0 as not found. When found, only bidding_price is refreshed from the reply.
			// Otherwise a new entry is built from the reply's price and ranking plus the user's
			// own name and representative card.
			Constains.auctionBidderStruct myinfo = GM.GM.auctionInfo.bidders.Find(x => x.user_id == GM.GM.User.user_id);
			
			if(myinfo.user_id != 0) {
				myinfo.bidding_price = int.Parse((string) parseText["data"]["bidding_price"]);
				GM.GM.auctionInfo.myBidInfo = myinfo;
			}
			
			else {
				myinfo = new Constains.auctionBidderStruct();
				
				myinfo.bidding_price						= int.Parse((string) parseText["data"]["bidding_price"]);
				myinfo.ranking								= int.Parse((string) parseText["data"]["ranking"]);
				myinfo.name									= GM.GM.User.name;
				myinfo.user_icon							= GM.GM.User.representative_card.ToString();
				myinfo.user_id								= GM.GM.User.user_id;
				GM.GM.auctionInfo.myBidInfo 					= myinfo;
			}
		}
	}

	// -- 합성 실패에 대해 보상의 값을 제거 -- //
	public IEnumerator networkPostComposeFailrecover() {
		Dictionary<string, string> failRecoverDic = new Dictionary<string, string>();
		failRecoverDic.Add("user_id", GM.GM.User.user_id.ToString());

		// Posts to card/compose/fail; nothing is parsed from the reply.
		yield return StartCoroutine( networkPostFunc("card/compose/fail", failRecoverDic) );

		JSONNode parseText = parseTextList["card/compose/fail"];

		if(!GM.getNetworkError()) {
		}
	}


	// -- 현금 구매 - 인게임 --
	// couponID = null 허용한다하니 set 되지 않은 상태의 String 값 대입을 허용한다.
	public IEnumerator networkPostBuyCashItem(string itemCode, string orderId, string purchaseData = null, string signature = null, string app_id = null, string couponID = null) {
		yield return null;
		
		Dictionary<string, string> cashItemDic = new Dictionary<string, string>();
		cashItemDic.Add("user_id", GM.GM.User.user_id.ToString());
		
		// 고유키 수정
		cashItemDic.Add("unique_id", orderId);
		
		// Store fields depend on GM.storeType: GOOGLEPLAY sends receipt and signature, the other
		// listed store type sends only the receipt, and any other store sends neither.
		if(GM.storeType == Constains.storeType.GOOGLEPLAY) {
			cashItemDic.Add("store", GM.storeType.ToString());
			
			cashItemDic.Add("receipt", purchaseData);
			cashItemDic.Add("signature", signature);
		}
		else if(GM.storeType == Constains.storeType.TSTORE) {
			cashItemDic.Add("store", GM.storeType.ToString());
			
			cashItemDic.Add("receipt", purchaseData);
		}
		
		// 쿠폰 옵션 추가 (초심자 프로그램 완료시, USE NEW API)
		if(couponID != null) {
			// A coupon id of "0" is treated the same as no coupon.
			if(couponID != "0")
				cashItemDic.Add("coupon_id", couponID);
		}		
		
		var encryptedString = encrypteNetworkValue(cashItemDic);
		
		// The form holds the plain purchase fields plus the token added by networkPOST.
		yield return StartCoroutine( networkPostFunc("purchase/" + itemCode, cashItemDic) );	// API version		PURCHASE
	}

	// -- 네트워크 파라미터를 JSON 문자열로 만들어 암호화 -- //
	private string encrypteNetworkValue(Dictionary<string, string> inputDict) {
		string encryptStr = string.Empty;
		
		// Builds {"data":{...}} by hand, one "key":"value" pair per entry with both sides escaped.
		// {email: a"b} becomes {"data":{"email":"a\"b"}}.
		encryptStr += "{\"data\":{";
		
		foreach(KeyValuePair<string, string> networkData in inputDict) {
			encryptStr += "\"" + escapeJsonString(networkData.Key) + "\":\"" + escapeJsonString(networkData.Value) + "\",";
		}
		
		// Drops the comma after the last pair. An empty dictionary ends in "{" and nothing is
		// trimmed, giving {"data":{}}.
		if(encryptStr[encryptStr.Length - 1] == ',') {
			encryptStr = encryptStr.Substring(0, encryptStr.Length - 1);
		}		
		
		encryptStr += "}}";
		
		// The JSON text is encrypted with CommonCrypt.EncryptString_Aes under a fixed key, and the
		// result is what callers send as encryptedString.
		return CommonCrypt.EncryptString_Aes(encryptStr, "YOUR_AES_KEY_16B");			
	}

	// -- JSON 문자열 값의 따옴표와 역슬래시 처리 -- //
	private static string escapeJsonString(string value) {
		// null is returned unchanged, and string concatenation in the caller then writes it as an
		// empty value.
		if(value == null) {
			return value;
		}
		// Backslashes are doubled before quotes are escaped. In the other order, the backslash
		// added before each quote would be doubled too, and a"b would come out as a\\"b.
		return value.Replace("\\", "\\\\").Replace("\"", "\\\"");
	}
}
