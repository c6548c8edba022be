/*
 * Drives the loading overlay: while GM.inDownload is true, a coroutine shows a random tip for the
 * current region every 10 seconds. Callers report progress through setGauge and show or hide the
 * gauge backplate with setActiveGauge. Enabling the object runs initLoading with onoff true, which
 * only restarts the tip loop. With onoff false, initLoading also starts the SD character walking
 * for a given card, the user's secretary card, or a default. initLoading looks up the GameManager
 * by the GAMEMASTER tag, so the tip loop needs that call to have run first.
 */
using static Constains;
using System.Collections;
using ex2D.Detail;
using UnityEngine;

public class loading_core : MonoBehaviour
{
    /// <summary>
    /// 로딩 팁 텍스트.
    /// </summary>
    public TextMesh TipsText;
    /// <summary>
    /// 로딩 게이지 텍스트
    /// </summary>
    public TextMesh LoadGaugeText;
    /// <summary>
    /// 로딩 게이지
    /// </summary>
    public Transform LoadGaugeObject;
    /// <summary>
    /// 로딩 게이지 받침대
    /// </summary>
    public Transform LoadGaugeBackplateObject;

    /// <summary>
    /// SD캐릭터
    /// </summary>
    public commonSDChar SDChar;

    /// <summary>
    /// Set on every initLoading call from the object tagged GAMEMASTER, and null until then; the
    /// tip loop reads its inDownload and region fields on each pass.
    /// </summary>
    private GameManager GM;

    /// <summary>
    /// Tip pool for regionCode.KR. Random.Range(0, Length) has an exclusive upper bound, so each
    /// index from 0 to Length - 1 can be picked; the chosen entry is wrapped at width 950.
    /// </summary>
    protected string[] TipsKR = { "별 개수는 카드의 등급을 나타내며 tier라고 부릅니다. 꽉 찬 별의 수가 현재 tier이며, 빈 별의 수만큼 합성을 통해 강화할 수 있습니다.",
        "tier를 한 단계 더 올리려면 같은 캐릭터 카드를 합성하여 강화해야 합니다. 합성할 때마다 tier up에 요구되는 카드 총량이 늘어나며, 이미 강화된 카드를 먹이면 전에 강화했던 만큼 더 강화됩니다.",
        "AC를 사용하면 tier up까지 필요한 합성량을 한번에 채워 강화할 수 있으며, 굉장히 드문 확률로 구할 수 있는 tier up 카드를 사용하여 한번에 강화할 수도 있습니다.",
        "tier 1단위당 레벨 상한이 10레벨씩 올라갑니다. 홀로그램 카드일 경우, 레벨 상한이 10레벨 더 높습니다.",
        "카드를 육성하려면 요구 조건을 만족해야 합니다.",
        "캐릭터 영입, 강화 합성 과정에서 일정 확률로 홀로그램 카드를 획득할 수 있습니다. 홀로그램 카드는 통상 카드보다 레벨 상한이 10레벨 더 높습니다.",
        "exp 카드는 상점에서 AC로 구매할 수 있습니다.",
        "다른 분기로 키우기 위해서는 육성 초기화를 해야 합니다. 육성 초기화를 할 때는 AP가 소모됩니다.",
        "강화할 때, 당장 조합하고 싶은 카드를 따로 가지고 있는데 목록엔 다른 카드가 있다면,  Change 버튼을 눌러 보세요.",
        "카드를 육성할 때는 gold가 소모됩니다. tier가 낮을수록 육성 비용이 저렴합니다." ,
        "퀘스트를 클리어하면 SC와 활동 점수도 보상으로 획득할 수 있습니다. 꾸준한 플레이를 통해 더욱 많은 카드를 뽑고, 활동 점수를 획득하여 프로덕션의 미래를 결정해 보세요!",
        "유닛의 이름은 한번 결정하면 바꿀 수 없습니다. 신중하게 결정해 주세요." ,
        "유닛의 멤버가 많을수록 파워는 강력하지만 그만큼 한 캐릭터가 받는 경험치는 줄어듭니다. 대신 프로듀서(유저)가 획득하는 경험치 총량은 증가합니다." ,
        "같은 캐릭터를 둘 이상 한 유닛으로 편성할 수 없습니다.",
        "이미 유닛에 편성되어 있는 카드도 다른 유닛으로 편성할 수 있습니다. 단, 한 유닛에는 같은 캐릭터를 또 넣을 수 없습니다.",
        "비서는 다른 비서 카드로 교체할 수 있습니다. 하지만, 새로운 비서 카드를 획득하기 전에는 교체 기능이 활성화되지 않습니다.",
        "최종 단계까지 성장시킨 캐릭터는 생동감 있게 살아 움직입니다.",
        "회복 아이템은 포인트 회복 아이템과 퍼센티지 회복 아이템이 있습니다. 유저 레벨이 낮을 때는 포인트 회복 아이템을 사용하는 편이 보다 더 경제적입니다.",
        "게임 상단에 표시된 bar를 터치하면 해당 포인트 충전 아이템을 바로 사용할 수 있습니다." ,
        "한번 본 대사를 다시 보려면 옵션 메뉴에서 설정할 수 있습니다. 디폴트 옵션은 skip입니다.",
        "위치 기반 퀘스트는 친구들과 공유할 수 있습니다. 공유를 선택하면 퀘스트는 모든 친구에게 공유되어 모두가 수행할 수 있게 됩니다. 친구가 클리어에 성공할 때마다 퀘스트의 원 소유주는 보상의 10%를 지급받습니다.",
        "영업을 하다 보면 간혹가다 위치 기반 레어 퀘스트를 의뢰받는 경우가 있습니다. 퀘스트 장소가 현재 위치에서 가까울수록 의뢰가 더 잘 들어옵니다.",
        "친구를 많이 모으면 정보력이 올라, SC가 상승합니다. 아이돌을 탐색하기도 보다 더 쉬워집니다.",
        "AP는 분당 1씩 회복됩니다.",
        "유닛이 퀘스트를 클리어하면, 한 맴버가 받는 경험치만큼을 프로듀서(유저)도 획득합니다. 이를 통해 프로듀서(유저)도 점점 레벨이 올라갑니다.",
        "SC를 사용하면 캐릭터를 탐색할 수 있습니다. 단, 간혹 아이템 카드를 획득하거나 실패하기도 합니다.",
        "보컬, 아이돌, 모델은 각기 녹색, 적색, 청색의 고유 색상을 가지고 있습니다. 이러한 고유 색상은 영업을 통해 뽑아볼 수 있는 퀘스트 카드에도 그대로 대응됩니다. 녹색은 보컬 계열, 청색은 모델 계열의 일거리입니다.",
        "유닛의 능력치 중 Passion은 스테이지에서 체력으로 기능합니다. Talent는 녹색 퀘스트에서 관중의 호응을 이끌어내기에 유리한 능력치이며, Visual은 청색 퀘스트에서 보다 유리한 능력치입니다.",
        "적색 퀘스트를 수행할 때는 Talent와 Visual이 정확히 같은 효과를 나타냅니다. 이 때는 말하자면 체력이 국력이죠.",
        "유닛이 퀘스트에 도전할 때마다 맴버들은 제각기 cost만큼 mental이 하락합니다. 프로듀스 메뉴에서 대화를 통해 mental을 회복시켜 주세요.",
        "게임 내 투표를 통해 유저 여러분이 직접 게임의 미래를 결정할 수 있습니다. 활동 점수를 모아 주세요! 활동 점수는 퀘스트 클리어와 소비 아이템 사용을 통해 획득할 수 있습니다.",
        "별이 세 개 이상인 퀘스트를 실패 없이 한번에 성공할 경우, 대성공 보너스로 추가 SC가 지급됩니다."
    };
    /// <summary>
    /// Tip pool for regionCode.JP, picked the same way but wrapped at width 1050; this array
    /// differs from the KR one in length and order, so an index means nothing across regions.
    /// </summary>
    protected string[] TipsJP = { "Tierを１段階あげるには同じキャラクター同士を合成し、強化する必要があります。Tierの多いアイドルを素材に合成すると、その分成功確率が上がります。",
        "１ティア（★1個）当たり、レベル上限が１０上がります。", 
        "★の数が多い同じアイドルを素材にすると、TierUPが成功しやすい！？",
        "アイドルを育成するには、経験値やTier UPの条件を満たす必要があります。",
        "アイドルのTier UPで失敗してしまった場合、アイドルポイント（IP）が獲得できます。",
        "エナジードリンク等のアイテムを使用すると、アイドルポイント（IP）が獲得できます。",
        "プロデューサーがレベルアップすると、APの上限とアイドル所属枠が増加します。",
        "友だちが多ければ多いほど、SC上限が上がりアイドル所属枠も増えます。積極的に友だちを増やしましょう！",
        "プロデュース画面でのアイドル所持リストは条件指定で並べ替える事ができます。合成したいアイドルが見当たらない場合は、条件を変えてみてください。",
        "アイドルを強化するにはGOLDが必要になります。Tierが高いほど、その費用は高くなります。",
        "クエストをクリアするとSCとアイドルポイント（IP）も報酬として入手できます。積極的にプレイし、アイドルポイント（IP）を貯めましょう！",
        "ユニットは3つまで用意できます。ユニットの名前は決定すると変更できません。名前を変更したい場合は、ユニットを削除し作り直しましょう。",
        "ユニットのメンバーが多ければ多いほど、パラメーターの合計値は高くなります。その分ユニット構成アイドル各自の経験値は減ってしまいますが、プロデューサーの獲得経験値の総量は増加します。",
        "同じアイドルを同じユニットに編成することはできません。",
        "既にユニット編成されているアイドルでも、違うユニットになら編成することができます。",
        "推しキャラにはお気に入りのアイドルを設定しましょう！事務所で設定すると、メインメニューでお気に入りのアイドルが表示されます！アイドルはタッチで話しかけてくれます。",
        "最終段階まで成長させたアイドルは活き活きした動きを見せてくれるようになります。一部、最初の段階から動くアイドルも存在します。",
        "回復アイテムはポイント回復アイテムとパーセント回復アイテムがあります。プロデューサーのレベルが低い内はポイント回復アイテムを使った方がより効率的です。",
        "ゲーム画面の上段に表示されているバーをタッチするとアイテムを使用できます。",
        "１回見た会話をまた見たい時はオプションメニューから設定できます。初期設定は既読スキップになっています。",
        "APは１分に１ずつ回復されます。",
        "ユニットがクエストをクリアすると、メンバー１人分の経験値をプロデューサーも獲得します。",
        "SCを使ってアイドルをスカウトできます。",
        "プリズムを使ってアイドルをオーディションすることができます。オーディションではレアなアイドルをスカウトできる可能性が上がります。",
        "クエストに挑戦すると、アイドルはコスト分のメンタルが減少します。会話をしてメンタルを回復してあげてください。プロデューサーはアイドルのコスト分のAPを消費します。",
        "アイドルのメンタルが、自身のコスト以下になるとクエストに参加できなくなります。",
        "アイドルポイント（IP）を集めて推したいアイドルに投票しましょう。ポイントはクエストクリアやアイテム使用で貯まります。",
        "難易度が３つ以上のクエストを失敗せず一気に成功させると、ボーナスとして追加SCが支給されます。",
        "プリズムはゲーム内で使用できる不思議な宝石。使用するとアイテムの購入や、オーディションを行うことができます。",
        "Tier（ティア）とは、レベル上限の事です。★1つで10レベル分上限が上がります。",
        "アイドルポイント（IP）とは、TierUP失敗かアイテム使用で貯まる投票ポイントです。このポイントはアイテム交換にも利用できます。",
        "困ったらヘルプを見てください。",
        "クレア・ヴラド-バンパイアの末裔。明るく強気な性格で、人間の言うことをあまり聞かない。恥ずかしがり屋で、ついツンツンした態度をとってしまう。褒め言葉は内心すごくうれしい。",
        "モニカ-信じやすくだまされやすい火星人の女の子。服装は人に勧められて着ることがほとんどで、それがメイド服であろうが露出度が高い服だろうが、楽しげな様子。",
        "ミント・ローレル-妖精族の少女。好奇心旺盛な性格。鳥から追いかけ回されては半泣きになって逃げまくるのが日常茶飯事。誰も助けてくれなくていじけている。",
        "マリン・レーネス-魔性の声を操るセイレーン。いたずら好きで、自分の声をコントロールせずに街中で歌って、周囲の人を眠らせてしまうこともしばしば。",
        "アイリス・ブロッサム-滅びかけた世界を救った魔法少女の一人。人に夢や希望を与えることを使命としている。運動神経が飛び抜けており、一瞬でひったくり犯を捕まえることも朝飯前である。",
        "アンジェ・ティアーズ-優しく柔和な性格の天使のお姉さん。性格や仕草から育ちのよさがわかるほど、おしとやかだが、正義感が強くどんな悪いことも見逃さない。",
        "花咲巴-寂しがりやで人見しりの妖狐。人間と仲良くなりたくて言葉を覚えようとしている真っ最中。たくさんの人間と仲良くなって、友達100人作るのが夢。",
        "空地ニーナ-運動神経は鈍く、少し体を動かすと筋肉痛になる。けれど、毎日筋トレはかかさず、日々努力がモットー。仲間たちからは可愛がられているが、マスコット扱いなのでちょっとうんざり。",
        "神城奈那子-財閥の令嬢。誰にでも高圧的な態度をとる。素は勉強や運動、礼儀作法にいたるまで完璧にこなす努力家。努力している人には匿名でお菓子を差し入れたりと、優しいこともある。",
        "ユリヤ・ラヴィーナ-雪の精霊。雪のウサギが大好きで、ほうっておくと部屋の中が雪のウサギだらけになる巨大な雪のウサギを入れるための冷蔵庫をオーダーメイドするのが夢。",
        "優木シオン-わからないことは手取り足取り教えてくれる優しいお姉さん。怒らせると怖い。前からプロデューサーが担当しているアイドルで、いろいろサポートしてくれる。",
        "エレナ・ロンド-絵本の世界からきたお姫様。ドジを踏むことが多く、その度に恥ずかしい思いをしている。それでもがんばろうと日々努力している。",
        "珠姫-ロリっ子な鬼の少女。食欲旺盛で、あたりにあるものを片っ端から食い散らかす。好きなものを、お腹いっぱい毎日食べる生活を送ることが夢。",
        "マイア・ルシフェル-魔王サタンの娘。強気で気位が高い根っからのお姫様。敵になる奴には容赦しない、かなりドSな性格。だが、自分が認めた相手には三割殺しですませるなど、若干甘くなる。",
        "ララ-教会で聖者として、働く少女。星を操る能力があり、寂しいときは流れ星を降らせたり、星を金平糖にして楽しんでいる。怒ると力が制御できなくなり、星を地上に勢いよく降らせてしまう。",
        "プリズムを使う事がTier UPまでの近道。オーディションの利用で素早く強化することができます。レアなTier UPアイテムを使用すれば、手軽に強化させることもできます。",
        "１ティア（★1個）当たり、レベル上限が１０上がります。ホログラムカードはレベル上限が70になります。",
        "Expカードはショップでプリズムで購入できます。",
        "キャラクターをスカウトしたり、強化や合成する過程で、一定確率でホログラムカードが獲得できます。ホログラムカードは通常のカードよりレベル上限が１０レベル分高いです。",
        "違う分岐に育成させるためには育成初期化が必要です。初期化にはAPを消耗します。",
        "GPS連動クエストは友達とシェアできます。シェアを選択するとすべての友だちにクエストが公開され、みんなが遂行できるようになります。友だちがクリアする度、クエストを最初に受付けたユーザーは報酬の10%をボーナスとしてもらいます。",
        "スカウト途中、たまにGPS連動レアクエストを依頼される場合があります。クエスト場所が現在位置と近いほど依頼がより頻繁に来ます。"
    };



    void OnEnable()
    {
        // Unity stops a MonoBehaviour's coroutines when its object is deactivated, so each enable
        // starts the tip loop afresh; onoff true leaves the SD character untouched.
        initLoading( 0, true );
    }

    /// <summary>
    /// onoff true skips character setup and only starts the tip loop. With onoff false, a nonzero
    /// cardID takes priority over the secretary card, which takes priority over the default
    /// character.
    /// </summary>
    public void initLoading( int cardID = 0, bool onoff = false )
    {
        GM = GameObject.FindWithTag( "GAMEMASTER" ).GetComponent<GameManager>();

        if ( !onoff )
        {
            if ( cardID != 0 )
            {
                StartCoroutine( SDChar.initSDChar( cardID, "walking" ) );
            }
            else if ( GM.GM.User.secretary_card > 0 && GM.GM.CardList != null )
            {
                // secretary_card is matched against an owned entry's id, and the character is
                // built from that entry's card_id; if no entry matches, no character coroutine is
                // started. A null CardList falls through to the default branch.
                if ( GM.GM.CardList.Exists( x => x.id == GM.GM.User.secretary_card ) )
                {
                    CommonFunc.CommLOG( "loading_core (GM.GM.User.secretary_card)", GM.GM.User.secretary_card );
                    StartCoroutine(
                        SDChar.initSDChar( GM.GM.CardList.Find( x => x.id == GM.GM.User.secretary_card ).card_id, "walking" )
                        );
                }
            }
            else
            {
                // Reached when cardID is 0 and either secretary_card is not positive or CardList
                // is null.
                StartCoroutine( SDChar.initSDChar() );
            }
        }
        // Runs whatever onoff is; the character coroutine was only started, not awaited, so tips
        // and character loading run side by side.
        StartCoroutine( loadTipsTextControl() );
    }

    IEnumerator loadTipsTextControl()
    {
        // Runs until the object is deactivated or destroyed. inDownload is rechecked only after
        // each wait, so a tip can stay up to 10 seconds after a download ends.
        while ( true )
        {
            if ( GM.inDownload )
            {
                // For a region other than KR or JP the text is left unchanged, but the loop still
                // waits the 10 seconds.
                switch ( GM.region )
                {
                    case regionCode.KR:
                        TipsText.text = CommonFunc.wrapLine( TipsText.gameObject, TipsKR[Random.Range(0, TipsKR.Length)], 950f );
                        break;
                    case regionCode.JP:
                        TipsText.text = CommonFunc.wrapLine( TipsText.gameObject, TipsJP[UnityEngine.Random.Range( 0, TipsJP.Length )], 1050f );
                        break;
                }
                yield return new WaitForSeconds( 10f );
            }
            else
            {
                // While not downloading, the text is cleared and the flag is polled every frame.
                TipsText.text = string.Empty;
                yield return new WaitForEndOfFrame();
            }
        }

    }

    /// <summary>
    /// 로딩 게이지 변화
    /// </summary>
    /// <param name="maxGauge"></param>
    /// <param name="nowGauge"></param>
    public void setGauge( float maxGauge, float nowGauge )
    {
        // The ratio is in 0..1 when 0 <= nowGauge <= maxGauge; for example, 5 of 23 gives about
        // 0.217. A maxGauge of 0 raises no exception in float division but gives Infinity or NaN.
        float percentGauge = nowGauge / maxGauge;
        // P1 multiplies by 100 and keeps one decimal in the current culture's percent pattern, so
        // 0.217 prints as about 21.7 with a percent sign; the width of 3 only pads shorter
        // results.
        LoadGaugeText.text = string.Format( "{0,3:P1}", percentGauge );
        LoadGaugeObject.localScale = new Vector3( nowGauge / maxGauge, 1, 1 );
    }

    /// <summary>
    /// 로딩 게이지 받침대 활성 비활성
    /// </summary>
    /// <param name="v">On / Off 여부</param>
    public void setActiveGauge( bool v )
    {
        // voiceAssetDownloader_core turns this on at the start of each download batch.
        LoadGaugeBackplateObject.gameObject.SetActive( v );
    }
}
