/*
 * Holds the game's shared constants and data shapes inside the static class Constains: fixed
 * currency and gold tables, enums for stores, server requests, regions, menus, sorting and
 * servers, and plain structs for cards, units, the user, quests, auctions, votes, shop items and
 * script data. GameManager gathers the whole player state into one struct built from these
 * records, with gamedata carrying the current selections, settings and in-progress play. Every
 * record is a struct, so assignment copies its fields, but any List or Dictionary inside stays
 * shared by reference; only unitStruct's copy constructor duplicates an inner collection.
 */
using UnityEngine;
using System.Collections.Generic;
    /// <summary>
    /// Static holder only: its nested enums and structs are reached as Constains.X, and its static
    /// arrays exist once for the whole run.
    /// </summary>
    public static class Constains {
    //아이템 UID 프리픽스
    public const string ITEMPREFIX = "acj0";

	/// <summary>
	/// Each of these tables holds exactly six entries, so any index used on them must stay within 0
	/// to 5. They are static but not readonly, so writing an element changes it for every reader.
	/// </summary>
	public static int[] cashPriceWon = new int[6] { 3300, 5500, 11000, 33000, 55000, 110000 };
	/// <summary>
	/// Dollar prices are double because they carry cents; the won and yen tables stay int.
	/// </summary>
	public static double[] cashPriceDollar = new double[6] { 2.99, 4.99, 9.99, 29.99, 49.99, 99.99 };
	public static int[] cashPriceYen = new int[6] { 100, 500, 1000, 3000, 4800, 9600 };
	
	public static int[] cashAmount = new int[6] { 10, 50, 100, 300, 500, 1000};
	/// <summary>
	/// At equal indexes cashBonus is 0, 0, 10%, 15%, 20% and 25% of cashAmount, e.g. 45 of 300 and
	/// 250 of 1000.
	/// </summary>
	public static int[] cashBonus = new int[6] { 0, 0, 10, 45, 100, 250 };
	
	/// <summary>
	/// goldAmount[i] / goldPrice[i] is 250 at every index, e.g. 750000 / 3000 = 250. Changing one
	/// of these tables without the other breaks that ratio.
	/// </summary>
	public static int[] goldAmount = new int[6] { 25000, 125000, 250000, 750000, 1250000, 2500000};
	public static int[] goldPrice = new int[6] { 100, 500, 1000, 3000, 5000, 10000};
	
	public enum storeType{APPSTORE,GOOGLEPLAY,KT,TSTORE,UPLUS}
	
	/// <summary>
	/// No member has an explicit value, so each gets its position in declaration order starting at
	/// 0; the trailing numbers only restate that. Inserting or reordering a member shifts every
	/// later value. This matters wherever these ints are stored, sent or compared.
	/// </summary>
	public enum networkType { 
		getVersion,			//0

		getLoading,			//1
		getMainFrame,		//2
		getUserItem,		//3
		getShopItem,		//4
		getEventShop,		//5
		getCards,			//6
		getGifts,			//7
		getOffice,			//8
		getFriend,			//9
		getFriendReceive,	//10
		getFriendSend,		//11
		getRecommandFriend,	//12

		getCollectionList,	//13
		getCostumeList,		//14

		postJoin,			//15
		postLogin,			//16
		postRegister,		//17
		postPassword,		//18
		
		postPurchaseItem,	//19

		postPurchaseEventItem,//20
		postUseItem,		//21
		postBuyNUseItem,    //22

		postEjectCards,		//23

		postComposeCards,	//24

		postCostumeChange,	//25
		
		
		postMessageList,	//26
		postSendMessage,	//27
		postSendMessageAll,	//28
		postDeleteMessage,	//29
		
		
		postGiftGet,		//30
		
		
		postChangeSecretary,//31
		
		
		postSearchFriend,	//32
		postFriendReceive,  //33
		postFriendDelete,	//34
		postFriendRequestRemove,//35
		
		postChangeCatchPhrase,//36

		getScoutList,	    //37
		postScoutGetCard,   //38

		archievementPost,	//39
		archievementGet, 	//40

		officeNameChange,	//41
		purchasetoserver,	//42
		fiverocksReward,//43
		
		postMakeUnits,		//44
		
		postVote,			//45
		getVoteList,		//46

		getQuests,			//47
		getQuestRareResultAll, //48
		
		/// <summary>
		/// These ten unlabelled members continue the count from 49 to 58, which is why
		/// getVoiceDownload below is 59.
		/// </summary>
		postQuestPlayNormal,
		postQuestResultNormal,
		
		postQuestPlayRare,
		postQuestResultRare,
		
		postQuestReceiveRare,
		postQuestContinue,
		
		postQuestEventPlay,
		postQuestEventResultAll,
		
		postQuestPlayEvent,
		postQuestResultEvent,
		
		getVoiceDownload,		 //59
		getConversation,		 //60
		postConversation,		 //61

		/// <summary>
		/// The last six members continue from 62: getNews is 62 and postComposeRecover is 67,
		/// giving 68 members in all.
		/// </summary>
		getNews,
		getCoupons,
        getBanner,
        getAuction,
        postAuctionBidding,
        postComposeRecover
	};

	//asset bundle list struct
	public struct assetBundleListStruct{
		public string url;
		public int ver;
		/// <summary>
		/// Positional constructor: a becomes url and b becomes ver. A default instance instead has
		/// a null url and ver 0.
		/// </summary>
		public assetBundleListStruct(string a, int b){
			this.url = a;
			this.ver = b;
		}
	}

	public enum menuFunction{
		none,
		loadScene,
		jsutLoadScene,
		loadPopup,
		runFunction
	}

	public enum regionCode{
		KR,
		JP,
		CH,
		EN
	}
	
	//Script struct
	public struct scriptElement{
		/// <summary>
		/// The key is typed but the value stays raw text whatever the key, so an entry such as
		/// waitmsec or scale keeps its number as a string and needs parsing before numeric use.
		/// </summary>
		public scriptEleName name;
		public string value;
		
		public scriptElement(scriptEleName a, string b){
			this.name = a;
			this.value = b;
		}

		/// <summary>
		/// Nested inside scriptElement, so code outside it names this enum
		/// Constains.scriptElement.scriptEleName.
		/// </summary>
		public enum scriptEleName{name,text,waitmsec,actmsec,file,num,body,face,emoticon,motion,pos,scriptFile,
			script1File,script2File,script1Text,script2Text,script1Scene,script2Scene,random,
			point1,point2,love1,love2,option,target,time,scale,moveX,moveY
			,charcode,cardcode,usercardid,fontsize,startX,startY,endX,endY
		}
	}  

	public struct scriptFunction{
		public scriptType type;
		/// <summary>
		/// A default scriptFunction has element set to null, so a list must be assigned before
		/// anything is added. The same holds for every List or Dictionary field in these structs.
		/// </summary>
		public List<scriptElement> element;
		
		public enum scriptType {
			Text, AddText, BGIMG, EVENTCG, BGM, Effect, Voice, AddChar, DelChar, ChangeImage, TextWindowOpen, TextWindowClose,
            Select, Scale, ShakeBG, Move, Next, NextLine, RandomScene, MoveScene, ScoutSceneSearch,End,
            ScoutSelect,ScoutSearch,ScoutNext,NextScoutIndex,SetBlackMask,SetWhiteMask,EventAnime,
            AddItem,DelItem,SetMental, AuditionStart, AuditionNext, AuditionEnd
            ,Wait,SetHitBlocker,Yugami
		}
	}

	public struct scriptCharacterList{
		/// <summary>
		/// Copying this struct copies only the GameObject reference, so every copy points at the
		/// same scene object.
		/// </summary>
		public GameObject charObject;
		public float pos;
	}
	
	public struct scriptLine{
		public List<scriptFunction> function;
	}
	
	public struct scriptScene{
		public string id;
		public List<scriptLine> line;
	}
	
	/// <summary>
	/// Root of the script tree: scriptData holds scenes, each scene holds an id and lines, each
	/// line holds scriptFunction entries, and each function holds a type and its key–value
	/// elements.
	/// </summary>
	public struct scriptData{
		public string scriptName;
		public List<scriptScene> Scene;
	}

    public struct conversationListStruct
    {
        public int charcode;
        public int sceneLevelCap;
        public int sceneNum;
    }

    public struct conversationStruct
    {
        public string scene;
        public string beforeScene;
        public int effect;
    }

    //card struct
    public struct cardStruct{
		public int id;
		public int user_id;
		public string character_name;
		public string card_description;
		public int character_id;
		public int card_id;
		public bool l2d;
		public bool costume;
        public bool secretary;
        public bool is_special;
		public string type;
		public bool firstScout;
        public bool firstEvolve;
		public int level;
		public int exp;
        public int nextExp;
		public int mental;
		public int cost;
		public int tier;
		public int tier_point;
		public int tier_lower_bound;
		public int tier_upper_bound;
		public int talent;
		public int visual;
		public int passion;
		public string skill_name;
		public string skill_description;
		public string skill_sub;
		public string skill_battle;
		public int birth_month;
		public int birth_day;
		public string rarity;
		
		/// <summary>
		/// Copies the fields one by one. Every field is a value type or an immutable string, so the
		/// result matches plain struct assignment, and later edits to either copy stay separate.
		/// </summary>
		public cardStruct(cardStruct origin)
		{
			this.id = origin.id;
			this.user_id = origin.user_id;
			this.character_name = origin.character_name;
			this.card_description = origin.card_description;
			this.character_id = origin.character_id;
			this.card_id = origin.card_id;
			this.l2d = origin.l2d;
			this.costume = origin.costume;
			this.secretary = origin.secretary;
            this.is_special = origin.is_special;
			this.type = origin.type;
			this.firstScout = origin.firstScout;
            this.firstEvolve = origin.firstEvolve;
			this.level = origin.level;
			this.exp = origin.exp;
            this.nextExp = origin.nextExp;
			this.mental = origin.mental;
			this.cost = origin.cost;
			this.tier = origin.tier;
			this.tier_point = origin.tier_point;
			this.tier_lower_bound = origin.tier_lower_bound;
			this.tier_upper_bound = origin.tier_upper_bound;
			this.talent = origin.talent;
			this.visual = origin.visual;
			this.passion = origin.passion;
			this.skill_name = origin.skill_name;
			this.skill_description = origin.skill_description;
			this.skill_sub = origin.skill_sub;
			this.skill_battle = origin.skill_battle;
			this.birth_month = origin.birth_month;
			this.birth_day = origin.birth_day;
			this.rarity = origin.rarity;
		}
		
		/// <summary>
		/// Returns the field chosen by keyNum, boxed as IComparable: an int for id, level and tier,
		/// and the string character_name for name. sortType.unit and sortType.none fall to default
		/// and return id. Compare only values taken with the same key, since
		/// Int32.CompareTo(object) throws ArgumentException when given a string.
		/// </summary>
		public System.IComparable getSortType(sortType keyNum){
			switch (keyNum) {
			case sortType.id: return this.id;
			case sortType.level: return this.level;
			case sortType.name: return this.character_name;
			case sortType.tier: return this.tier;
			default: return this.id;
			}
		}
	};

	//unit struct
	public struct unitStruct{
		public int user_id;
		public int unit_id;
		public int unit_pos;
		public int unit_rank;
		public int popularity;
		public string name;
		public int level;
		public int exp;
        public int nextExp;
		public int leader_id;
		/// <summary>
		/// Assigning a unitStruct shares this dictionary between both copies; the copy constructor
		/// below builds an independent one.
		/// </summary>
		public Dictionary<int,int> memberList;
		public string usable;

		public unitStruct(unitStruct origin)
		{
			this.user_id = origin.user_id;
			this.unit_id = origin.unit_id;
			this.unit_pos = origin.unit_pos;
			this.unit_rank = origin.unit_rank;
			this.popularity = origin.popularity;
			this.name = origin.name;
			this.level = origin.level;
			this.exp = origin.exp;
            this.nextExp = origin.nextExp;
			this.leader_id = origin.leader_id;
			// Builds a new dictionary from the origin's entries, so adding or removing members on
			// the copy leaves the origin untouched. A null origin.memberList makes the Dictionary
			// constructor throw ArgumentNullException.
			this.memberList = new Dictionary<int,int>(origin.memberList);
			this.usable = origin.usable;
		}
	};


	public struct versionStruct{
		public string version;
        public bool regular_check;
        public string regular_check_msg;
	}

	public struct user{
		public int user_id;
		public string name;
		public string office_description;
		public int user_ranking;
		public int activity_point;
		public int activity_point_monthly;
		public int secretary_card;
		public int level;
		public int exp;
        public int nextExp;
		public int ap;
		public int maxap;
		public int sc;
		public int maxsc;
		public int gold;
		public int amusement_coin;
		public int follower_count;
		public int following_count;
		public int max_friend_number;
		public int friend_number;
		public int representative_card;
		public int representative_unit;
		public int birth_month;
		public int birth_day;
		public int max_card_count;
		public int card_count;
        public string recommender_code;
        //기존 회원이 복사한 쿠폰 코드를 Register단계에서 보내주면 서버에서 check
	}
	
	public struct AmusementCoin_Struct{
		public string code;
		public string description;
		public int cost;
		public int bonus;
	}
	 
	public struct AttendenceInformationStruct{
		public int year;
		public int month;
		public int count;
		public int user_id;
		public bool gift;
		public string reward_type;
		public int reward;
		public bool stamp;
	}
	
	public struct BuffInformationStruct{
		public string code;
		public string name;
		public string desc;
		public int level_limit;
		public long end_time;
	}

	/// <summary>
	/// Holds the whole client-side state in one struct. Assigning it copies value fields such as
	/// User and Gamedata, but each List and Dictionary field still refers to the same collection as
	/// the source.
	/// </summary>
	public struct GameManager{
		public gamedata Gamedata;
		public user User;
		public AttendenceInformationStruct AttendanceInfo;
		public List<AttendenceInformationStruct> AttendList;
		public List<BuffInformationStruct> BuffList;
		public List<cardStruct> CardList;
		/// <summary>
		/// The values are structs, so changing a unit means reading UnitList[key], editing that
		/// copy and storing it back. Assigning a field through the indexer does not compile.
		/// </summary>
		public Dictionary<int,unitStruct> UnitList;
		public List<composeResultStruct> composeResultList;
		public List<costumeStruct> costumeList;
		public List<achievementStruct> archievementList;
		public List<messageStruct> messageList;
		public List<friendStruct> friendList;
		public List<friendStruct> followerList;
		public List<friendStruct> recommandFriendList;
		public List<collectionStruct> collectionList;
		public List<scenarioStruct> scenarioList;
		public List<itemStruct> itemList;
		public List<itemStruct> itemShopList;
		public List<giftStruct> giftList;
		public eventShopStruct eventShop;
		public List<skillStruct> skillList;
		public List<cardtreeStruct> cardtreeList;
		public List<characterStruct> characterList;
		public List<assetFileStruct> assetDownloadList;
		public conversationStruct conversation;
		public List<scoutListStruct> scoutList;
		public voteInfo voteinfo;
		public List<questStruct> normalQuestList;
		public List<questStruct> rareQuestList;
		public questStruct eventQuest;
		public List<questMusicStruct> questMusicList;
		public List<newsStruct> newsList;
		public List<couponStruct> couponList;
		public List<bannerStruct> bannerList;
		public auctionStruct auctionInfo;
	}
	
	/// <summary>
	/// Holds the current selections, settings and in-progress play data. Because it is a struct,
	/// writing Gamedata.x through a GameManager works only when that GameManager is a field or
	/// local variable, not a value returned from a property or list indexer.
	/// </summary>
	public struct gamedata {
		public int now_select_card;
		public int now_select_unit;
		public int now_select_member;
		public int now_select_secretary;
		public int now_select_album_character;
		public string now_select_scout_id;
		public string now_scout_background;
		public bool notice;
		public bool live2dSwitch;
		public float bgmVol;
		public float effectVol;
		public float voiceVol;
		public bool registered_email;
		public float deviceDelay;
        public int beforeSecretaryCardID;
        public bool eventEndChecked;

        public int whichTutorial;//0:main,1:secretary element,2:scout element,3:album element
        public bool isTutorial;
        public bool isSceneCoreInitializing;
        public bool isAuctionInProgress;
        public bool isItemEventInProgress;
        public bool isVoteInProgress;
        
        public List<string> archieves;
		/// <summary>
		/// The three keys hold sortType values, the same keys cardStruct.getSortType accepts;
		/// there, unit and none behave like id.
		/// </summary>
		public sortType firstSort;
		public sortType secondSort;
		public sortType thirdSort;
		public string loadXMLName;
		public string now_script_id;
		/// <summary>
		/// Holds a full value copy, so later edits to the same card inside CardList do not reach
		/// composedCard.
		/// </summary>
		public cardStruct composedCard;
		public scoutListStruct scoutNow;
		public List<cardStruct> newCards;
		public questStruct nowNormalQuest;
		public questStruct nowRareQuest;
		public questStruct nowEventQuest;
		public int eventQuestID;
		public int rareQuestID;
		public int rareQuestCost;
		public int continueCost;
        public int newCardsIndex;

		public alarmStruct mainAlaram;


		public bool isRareStage;
		public bool isEventStage;
        
		public bool isAuto;
		
 		public stageData nowPlayStage;
		public questResultStruct questResult;
		public string sendingMessage;
		public string next_quest;
		
        public float composeCostSaleRate;
	}

	//gift struct
	public struct giftStruct{
		public int gift_id;
		public string gift_type;
		public string gift_name;
		public string gift_description;
		public int gift;
		public string createdTime;
		public bool isReceived;
		public int item_id;
		public string item_type;
		public string log_type;
	}
	
	//full item struct
	public struct itemStruct{
		public int item_id;
		public int user_id;
		public int shop_item_id;
		public string itemName;
		public string itemDesc;
		public string itemDesc2;
		public string type;
		public string effect;
		public string album_ability;
		public int quantity;
		public int bonus;
		public int activity_score;
		public int character_id;
		public int card_id;
		public string price_type;
		public int price_gold;
		public int price_cash;
		public int price_etc;
		public int cover_price;
		public bool isGold;
		public bool onDiscount;
		public bool onShop;
	}

	//event shop struct
	public struct eventItemStruct{ //event Item struct
		public int id;
		public string type;
		public int target;
		public string name;
		public string desc;
		public string desc2;
		public int quantity;
		public string price_type;
		public int price;
        public bool special;
	}
	public struct eventShopStruct{ //event shop struct
		public int id;
		public string title;
		public string description;
		public List<eventItemStruct> shopitems;
	}

	//costume struct
	public struct costumeStruct{
		public string card_id;
		public string posY;
		public string skill_name;
		public string skill_desc;
		public int level_lower_bound;
		public int ap_cost;
		public int talent;
		public int visual;
		public int passion;
		public bool l2d;
	}
	
	//messge struct
	public struct messageStruct{
		public int messageID;
		public string messageICON;
		public string messageFromID;
		public string messageToID;
		public string messageTime;
		public string messageText;
		public string messageUserName;
		public List<string> toUser;
	}
	
	//friend struct
	public struct friendStruct{
		public string id;
		public string name;
		public int level;
		public int user_ranking;
		public string representative_card;
		public string description;
		public bool friends_each_other;
		public bool disable;
		public long last_login_time;
	}
	
	//sorting types
	public enum sortType{tier,level,id,name,unit,none}
	
	//scout list struct
	public struct scoutListStruct {
		public string scout_id;
		public string img_url;
		public string scout_type;
		public string color;
		public long end_time;
		public string scout_title;
		public string scout_desc;
		public int scout_cost;
		public string scout_cost_type;
		public string background;
		public int level_lower_bound;
		public int level_upper_bound;
		public int free;
		public int number;
		public int order;
		public int bonus;
	}

	//server list
	public enum serverList{KR_MainServer,KR_TestServer,JP_MainServer,JP_TestServer}
	
	//skill struct
	public struct skillStruct{
		public string code;
		public int cardID;
		public string type;
		public string skill_desc;
		public string skill_name;
		public bool isOnlyLeader;
		public string when;
		public string target;
		public int unit_size;
		public int effect;
		public int numerical_effect;
		
	}
	
	//Achievement info struct
	public struct achievementStruct{
		public int achieve_id;
		public string code;
		public string achieve_type;
		public string category;
		public string scene;
		public string name;
		public string description;
		public string reward_type;
		public int reward;
		public int item_id;
		public bool isClear;
		public string action_type;
		public float targetPoint;
		public float userPoint;
	}	
	
	//card tree struct
	public struct cardtreeStruct{
		public string card_id;
		public string character_id;
		public string type;
		public int level_lower_bound;
		public bool l2d;   		//2dLive2D?
		public bool voice;  		//voice?
		public string parent_id;
		public string posY;
	}
	
	
	//character list struct
	public struct characterStruct{
		public string character_id;
		public string name;
		public string height;
		public string three_size;
		public string hometown;
		public string birth_month;
		public string birth_day;
		public string age;
		public string description;
		public string blood_type;
		public string artist;
		public string cv;
	}
	public struct Live2dTextureStruct{
		public int textureKey;
		public Texture2D textureFile;
	}
	
	//ward alarm struct
	public struct alarmStruct{
		public int newsAlarm;
		public int giftAlarm;
		public int followingAlarm;
		public int messageAlarm;
		public int questAlarm;
	}

	//asset file struct
	public struct assetFileStruct{
		public string url;
		public string name;
		public int size;
		public string checksum;
	}

	//collection list struct
	public struct collectionStruct{
		public string card_id;
		public string character_id;
		public string parent_id;
		public string artist;
		public string name;
		public string charscript;
		public string cardscript;
		public bool l2d;
		public int birth_month;
		public int birth_day;
		public string hometown;
		public string age;
		public string blood_type;
		public string three_size;
		public string cv;
		public string height;
	}
	
	//compose result struct
	public struct composeResultStruct{
		public int number;			//재료카드 순서
		public int exp_up;			//경험치 up
		public int cost;			//카드 coin
		public int tier_point;		//진화 게이지(톨 게이지)
		public bool level_up_f;		//레벨업 대상 카드(empty card)[][0,1,2] number 에서 사용하는 index번호!
		public bool breakLimit;
		public bool breakLimit_success;
		public bool breakLimit_fail;
		public int card_id;			//합성 받는 카드 id
		public int before_level;	//합성 받는 카드의 합성 전 카드 레벨
		public int before_tier;		//합성 받는 카드의 합성 전 카드 티어
		public int before_tier_point;//합성 받는 카드의 합성 전 카드 진화게이지
		public int before_exp;		//합성 받는 카드의 합성 전 카드 경험치
		public int after_level;		//합성 받는 카드의 합성 후 카드 레벨
		public int after_tier;		//합성 받는 카드의 합성 후 카드 티어
		public int after_tier_point;//합성 받는 카드의 합성 후 카드 진화게이지
		public int after_exp;		//합성 받는 카드의 합성 후 카드 경험치
		public int after_next_exp;	//합성 받는 카드의 합성 후 카드 다음 경험치
		public int force_breakLimit_ac_price;
	}	
	
	//Auction struct
	public struct auctionStruct{
		public int id;
		public string title;
		public string description;
        public string type;
		public string reward_type;
		public string reward_id;
		public long end_time;
		public long next_refresh_time;
		public bool is_end;
		public bool is_start;
		public string bidding_type;
		public int entry_price;
		public string tax;
		public bool special;
		public List<auctionBidderStruct> bidders;
		public List<auctionRewardStruct> rewards;
		/// <summary>
		/// Uses the same shape as the bidders entries, so the player's own ranking and
		/// bidding_price sit in the same fields as each listed bidder.
		/// </summary>
		public auctionBidderStruct myBidInfo;
	}
	
	//Auction Bidders struct
	public struct auctionBidderStruct{
		public int ranking;
		public int user_id;
		public int bidding_price;
		public string user_icon;
		public string name;
	}
	
	//Auction Rewards struct
	public struct auctionRewardStruct{
		public int start_rank;
		public int end_rank;
		public string desctiption;
	}
	
	//Banner
	public struct bannerStruct{
		public int id;
		public string name;
		public string text;
		public string type;
		public string img;
		public string target_id;
	}
	
	//coupon struct
	public struct couponStruct{
		public int coupon_id;
		public string coupon_description;
		public string type;
		public int effect;
		public int qty;
	}
	
	//news struct
	public struct newsStruct{
		public string news_title;
		public string news_asset;
		public string news_frocks;
		public int order;
	}
	
	//quest struct
	public struct questStruct{
		public int rare_id;
		public int normal_id;
		public int rare_gid;
		public int event_id;
		public int music_id;
		public int total_number;
		public int partic_number;
		public int owner_id;
		public int user_id;
		public int difficulty;
		public int ap_cost;
		public int sc_earn;
		public int clear_score;
		public int score;
		public int gold;
		public int exp;
		public long end_time;
		public long next_refresh_time;
		public float t;
		public float p;
		public float v;
		public bool isEnd;
		public string measure; 
		public string icon_img; 
		public string banner_img;
		public int rewardB;
		public int rewardA;
		public int rewardS;
		public string rewardB_type;
		public string rewardA_type;
		public string rewardS_type;
		public int reward1;
		public int reward2;
		public string reward1_type;
		public string reward2_type;
		public string rank;
		public string quest_name;
		public string description;
		public List<questUserStruct> userList;
		public questUserStruct myRank;
	}
	
	
	//quest user struct
	public struct questUserStruct{
		public string name;
		public string representative_card;
		public int score;
		public int user_id;
		public int ranking;
	}
	
	//scenario list struct
	[System.SerializableAttribute]
	public struct scenarioStruct{
		/// <summary>
		/// This is the only struct here marked System.Serializable, so serializers that require the
		/// attribute accept it and none of its neighbours.
		/// </summary>
		public string character_id;
		public string scene_title;
		public string description;
		public string xml_file;
		public string xml_scene;
		public int order;
		public int cg_num;
		/// <summary>
		/// cg_num and cgList.Count are separate values, and nothing here keeps them equal.
		/// </summary>
		public List<string> cgList;
	}

	//vote info struct
	public struct voteInfo{
		public int vote_id;
		public int vote_price;
		public string vote_name;
		public string vote_description;
		public string vote_type;
		public long end_time;
		public long next_refresh_time;
		public bool is_end;
		public bool is_start;
		public List<voteItem> voteitems;
	}

	//vote item struct
	public struct voteItem{
		public int card_id;
		public int ranking;
		public int point;
		public int user_vote;
		public int vote_price;
	}


	public struct questMusicRecordStruct{
		public string best_rank;
		public int best_score;
		public int clear_count;
		public int combo_count;
		public int srank_count;
		public int max_clear_count;
		public int max_combo_count;
		public int max_srank_count;
	}
	
	public struct questMusicStruct{
		public int music_id;
		public int difficulty;
		public string musicName;
		public bool free;
		public int clearscore;
		public questMusicRecordStruct record;
		public string ch1;
		public string ch2;
		public string ch3;
	}
	
	/// <summary>
	/// Collects what one play uses: the unit and its cards, music timing values, note data and
	/// bonuses. unitData keeps sharing its memberList with the source unit unless it was built with
	/// unitStruct's copy constructor.
	/// </summary>
	public struct stageData{
		public unitStruct unitData;
		public List<cardStruct> cardData;
		
		public string musicName;
	
		public string musicFile;
		public string musicID;
		
		public float musicBPM;
		public float musicMPB;
		
		public float musicStartTime;
		public float musicPauseTime;
		
		public float musicStartDelay;
		public float musicStartDeviceDelay;
		
		public int musicTotalBeat;
		public int difficulty;
		
		/// <summary>
		/// Nested inside stageData, so outside code names it Constains.stageData.eNoteType.
		/// </summary>
		public enum eNoteType{beat, time};
		public eNoteType noteType;
		public string noteArray;
		public string noteTypeArray;
		
		/// <summary>
		/// The List indexer returns a copy of each note, so changing a field means reading the note
		/// out, editing it and writing it back. Assigning noteList[i].endTime directly does not
		/// compile.
		/// </summary>
		public List<stage_note> noteList;
		
		public int ch1;
		public int ch1_bonus;
		public int ch2;
		public int ch2_bonus;
		public int ch3;
		public int ch3_bonus;
		
		public float bonusT;
		public float bonusP;
		public float bonusV;
		public int clearscore;
	}
	
	public enum stage_noteLR{L,R};
	public enum stage_noteType{Normal, Double, Special, LongStart, LongIng, LongEnd};
	
	public struct stage_note{
		public float startTime;
		public float endTime;
		
		public stage_noteLR LR;
		public stage_noteType type;
		
		/// <summary>
		/// Copying a note copies this reference only, so every copy controls the same GameObject.
		/// </summary>
		public GameObject noteObject;
		public bool special;
		
		/// <summary>
		/// Nested inside stage_note, so outside code names it Constains.stage_note.autoFunction.
		/// </summary>
		public enum autoFunction{perfect, great, good};
		public autoFunction auto;
	}
	
	public struct questGameResult{
		public string musicID;
		public int perfect;
		public int great;
		public int good;
		public int bad;
		public int maxcombo;
		public int score;
		public int extra;
		public int chara;
	}
	public struct questResultReward{ 
		public string type; 
		public string id;
        public bool special;
	}
	
	public struct questResultStruct{
		public bool rare;
		public bool user_levelup;
		public bool unit_levelup;
		public bool success;
		
		public int gold;
		public int exp;
		public int clear_score;
		public int score;
		public int sc;
		public string rank;
		public List<questResultReward> rewards;

		public questGameResult gameResult;
		/// <summary>
		/// The before and after units share one memberList unless one of them was made with
		/// unitStruct's copy constructor.
		/// </summary>
		public unitStruct unit_before;
		public unitStruct unit_after;
		
		
		/// <summary>
		/// If one of these lists is assigned to the other, both fields hold the same list, and any
		/// edit shows on both sides.
		/// </summary>
		public List<cardStruct> cardlist_before;
		public List<cardStruct> cardlist_after;
		/// <summary>
		/// user holds only ints and strings, so plain assignment already makes fully independent
		/// before and after snapshots.
		/// </summary>
		public user user_before;
		public user user_after;
	}
}
