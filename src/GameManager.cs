using UnityEngine;
using SimpleJSON;
using System.IO;
using System;
using System.Collections.Generic;
using System.Diagnostics.Contracts;
using System.Linq;
using ChartboostSDK;

//handlers for chartboost cancelling the rewarded video, we don't want to give the
//player anything unless it's a full viewing of the video

public class GameManager
{
	protected const string PASSWORD = "CHANGE_ME_PASSWORD";

	const string dataKey = "gameManager";

	private string DEFAULT_PATH = "JSON/GameManager_default";
	private string GAME_PATH = Application.persistentDataPath + "/GameManager_current.txt";
	
	private JSONNode json;

	private TextAsset textAsset;

	private string file;

	private LevelInfo currentLevel;

	private LevelInfo nextLevel;

	private bool showAds = false;

	private bool showingRewardVideo = false;

	private TimeSpan elapsedSpan;

	//current item that's being bought, used to give the reward amount
	//after the viewing is complete
	private GameItem item;

	//GooglePlayItems, these are the currency items
	private GameItem[] googlePlayItems;

	//currency items that player can buy
	private GameItem[] internalCurrencyRewards;

	//game items
	private GameItem[] internalGameItems;

	private bool shop = false;//if the shop is open or not

	/// <summary>
	/// Construction loads the save, so the first touch of Instance reads PlayerPrefs or the file
	/// and registers the ad and payment handlers.
	/// </summary>
	private GameManager(){
		Init ();
	}
	
	/// <summary>
	/// Eager static instance: Init runs once, when the class is first used.
	/// </summary>
	private static GameManager instance = new GameManager();

	void Init(){
		// Frame rate is capped here because this is the first game code to run whenever Instance
		// is touched.
		Application.targetFrameRate = 60;

		// A save in PlayerPrefs always wins over the file. SaveGameManager only ever writes
		// PlayerPrefs, so the file is read only when no PlayerPrefs save exists yet.
		if (PlayerPrefs.HasKey (dataKey)) {

			file = PlayerPrefs.GetString (dataKey);

		} else if(File.Exists(GAME_PATH)) {

			FileStream fileStream = File.Open (GAME_PATH, FileMode.Open);
			StreamReader strmReader = new StreamReader (fileStream);
			// Only the first line is read, so the encrypted save is expected to be on one line.
			file = strmReader.ReadLine ();
			strmReader.Close ();
			fileStream.Close ();

			file = StringCipher.Decrypt(file, PASSWORD);

			// Decrypted text that does not open with a JSON object brace is treated as unreadable,
			// and the bundled default below is used instead.
			if(file[0] != '{'){
				file = null;
			}

			if (file == null) {
				textAsset = Resources.Load (DEFAULT_PATH, typeof(TextAsset)) as TextAsset;
				file = textAsset.text;
			}

		} else {
			textAsset = Resources.Load (DEFAULT_PATH, typeof(TextAsset)) as TextAsset;
			file = textAsset.text;
		}

		// Handlers are added before parsing, so ad callbacks are registered even if parsing fails
		// later.
		AddHandlers ();


		ParseGameManagerFile ();
	}

	//if shop is open in the scene or not
	public bool Shop{
		get{ return shop; }
		set{ shop = value; }
	}

	//last date and time for lives
	public string GameDate{
		// Every write is persisted at once through SaveGameManager.
		set{ json ["gameData"]["dateAndTime"].Value = value;
			SaveGameManager (); }
		get{ return json ["gameData"]["dateAndTime"].Value; }
	}

	//returns an array of currency itmes
	public GameItem[] CurrencyItemList{
		get{ return internalCurrencyRewards; }
	}

	//returns true if the tutorial of the given type should still be shown
	public bool ShouldShowTutorials(TutorialType t){
		// An unlisted tutorial type returns false, so it is never shown.
		bool show = false;

		switch (t) {
		case TutorialType.Jump:
			show = json ["gameData"]["showTurials"]["jump"].AsBool;
			break;
		case TutorialType.Dash:
			show = json ["gameData"]["showTurials"]["dash"].AsBool;
			break;
		case TutorialType.Slow:
			show = json ["gameData"]["showTurials"]["slow"].AsBool;
			break;
		case TutorialType.Float:
			show = json ["gameData"]["showTurials"]["float"].AsBool;
			break;
		case TutorialType.Attack:
			show = json ["gameData"]["showTurials"]["attack"].AsBool;
			break;
		}

		return show;
	}

	//marks the tutorial of the given type as shown
	public void DidShowTutorial(TutorialType t){
		// Only a known type marks a change, so other values do not trigger a save.
		bool changed = false;

		switch (t) {
		case TutorialType.Jump:
			json ["gameData"]["showTurials"]["jump"].AsBool = false;
			changed = true;
			break;
		case TutorialType.Dash:
			json ["gameData"]["showTurials"]["dash"].AsBool = false;
			changed = true;
			break;
		case TutorialType.Slow:
			json ["gameData"]["showTurials"]["slow"].AsBool = false;
			changed = true;
			break;
		case TutorialType.Float:
			json ["gameData"]["showTurials"]["float"].AsBool = false;
			changed = true;
			break;
		case TutorialType.Attack:
			json ["gameData"]["showTurials"]["attack"].AsBool = false;
			changed = true;
			break;
		}

		if (changed) {
			SaveGameManager ();
		}
	}

	//sets google play store currency items and sets the price based on
	//the price string on google play store
	public GameItem[] GooglePlayItems{
		get{ return googlePlayItems; }
		set {
			googlePlayItems = value;

			// An empty store list leaves the local prices as they were.
			if(googlePlayItems.Length < 1)
				return;

			for(int i = 0; i < googlePlayItems.Length; ++i){
				for(int j = 0; j < internalCurrencyRewards.Length; ++j){
					if(googlePlayItems[i].Id == internalCurrencyRewards[j].Id){
						// The price stays the store's display string. BuyItem converts only
						// in-game prices with Convert.ToInt32, so real-money items never pass
						// through that conversion.
						internalCurrencyRewards[j].Price = googlePlayItems[i].Price;//set price as it is shown in thegoogle play market
					}
				}
			}
		}
	}

	/// <summary>
	/// When true, player can change slaes into gems
	/// </summary>
	public bool SpecialWeaponUnlocked{
		get{ return json ["gameData"]["specialWeaponUnlocked"].AsBool; }
		set{ json ["gameData"]["specialWeaponUnlocked"].AsBool = value;
			SaveGameManager ();	}
	}

	/// <summary>
	/// When true, player has a constant projectile shooting spell and can shoot frost balls
	/// </summary>
	public bool PlayerHasFrostBalls{
		get{ return json ["gameData"]["playerHasFrostBalls"].AsBool; }
		set{ json ["gameData"]["playerHasFrostBalls"].AsBool = value;
			SaveGameManager ();	}
	}

	/// <summary>
	/// When true, player has constant projectile shooting spell and can shoot fire balls
	/// </summary>
	public bool PlayerHasFireBalls{
		get{ return json ["gameData"]["playerHasFireBalls"].AsBool; }
		set{ json ["gameData"]["playerHasFireBalls"].AsBool = value;
			SaveGameManager ();	}
	}

	/// <summary>
	/// returns true if ads are removed
	/// </summary>
	public bool AdsRemoved{
		get{ return json ["gameData"]["AdsRemoved"].AsBool; }
		set{ json ["gameData"]["AdsRemoved"].AsBool = value;
			SaveGameManager ();}
	}

	public GameItem Item{
		get { return item; }
		set { item = value;}
	}

	public static GameManager Instance {
		get {
			return instance;
		}
	}

	public LevelInfo CurrentLevel{
		get { return currentLevel;}
	}

	public LevelInfo NextLevel{
		get {return nextLevel; }
	}

	public bool ShowAds{
		get { return showAds; }
		set { showAds = value; }
	}

	//if player has seen level introduction to the golem level
	public bool PlayGolemIntro{
		set{ json ["gameData"]["playGolemIntro"].AsBool = value;
			SaveGameManager ();
		}

		get{ return json ["gameData"]["playGolemIntro"].AsBool; }
	}

	//if player has seen level introduction to the frog level

	public bool PlayFrogIntro{
		set{ json ["gameData"]["playFrogIntro"].AsBool = value;
			SaveGameManager ();
		}
		
		get{ return json ["gameData"]["playFrogIntro"].AsBool; }
	}

	//if player has seen level introduction to the hand level

	public bool PlayHandIntro{
		set{ json ["gameData"]["playHandIntro"].AsBool = value;
			SaveGameManager ();
		}
		
		get{ return json ["gameData"]["playHandIntro"].AsBool; }
	}

	//higest lives amount when refilling with time
	public int MaxLivesWithTime{
		get{ return json ["gameData"]["maxLivesWithTime"].AsInt; }
	}

	//sets the next level
	public void SetNextLevel(int world, int level){
		// The next level is loaded as a separate snapshot. Later changes to the JSON do not update
		// it.
		nextLevel = LoadLevelInfo(world, level);
	}

	//sets the current level
	public void SetCurrentLevel(int world, int level){
		currentLevel = LoadLevelInfo (world, level);//loads the level info from the game manager json file and appends
													//level clear boolean, background image, level name, max and collected souls, level time and if level is unlocked
													//it also sets world and level index externaly in the LevelInfo instance

		//need to get the total amount of levels in the game and the count of levels in this case world, make a local copy of the level and world
		//to check the end
		int levelCount = json["worlds"][world]["levels"].Count;
		// Example: a world with 10 levels whose last index is 9. Clearing level 9 moves on to
		// world+1, level 0. In the last world, nextLevel becomes null.
		int worldCount = json["worlds"].Count;
		int nextWorld = world;
		// This local shadows the nextLevel field, so the field is assigned through this.nextLevel
		// or SetNextLevel.
		int nextLevel = level;

		if (levelCount == level + 1) {
				if (worldCount == world + 1) {
					this.nextLevel = null;
					return;
				} else {
					nextWorld = nextWorld + 1;
					nextLevel = 0;
				}
		} else {
			++nextLevel;
		}

		SetNextLevel (nextWorld, nextLevel);
	}

	private void ParseGameManagerFile(){
		json = JSON.Parse (file);

		// An unset date is stored as the literal text "null", not as a JSON null.
		if(json ["gameData"] ["dateAndTime"].Value.Equals("null")){//if empty, last lives refilling date and time needs to be set
			json ["gameData"] ["dateAndTime"].Value = Convert.ToString(DateTime.UtcNow);
			// The value is assigned again through the setter only so that it gets saved.
			GameDate = json ["gameData"] ["dateAndTime"].Value;
		}

		// Items are built after parsing. A reset through Init rebuilds both arrays from the
		// reloaded JSON.
		InitGameItems ();//gets the google play game items from the json file
	}

	private void InitGameItems(){

		int count = json ["gameData"]["items"].Count;//get the count of the game items in the json file

		internalGameItems = new GameItem[count];//make an array

		for(int i = 0; i < count; ++i){
			internalGameItems[i] = new GameItem(json ["gameData"]["items"][i]["title"].Value, json ["gameData"]["items"][i]["count"].AsInt, json ["gameData"]["items"][i]["id"].Value, json ["gameData"]["items"][i]["price"].Value);
		}


		count = json ["gameData"]["currencyRewards"].Count;//currency rewards count from the json file

		internalCurrencyRewards = new GameItem[count];//array of google play items, these items can be purchased with real money

		for(int i = 0; i < count; ++i){
			internalCurrencyRewards[i] = new GameItem(json ["gameData"]["currencyRewards"][i]["title"].Value, json ["gameData"]["currencyRewards"][i]["count"].AsInt, json ["gameData"]["currencyRewards"][i]["id"].Value, json ["gameData"]["currencyRewards"][i]["price"].Value);
		}
	}

	//checks the last date and time when lives were refilled, if time is right
	//adds lives
	public void CheckTimeToAddLives(){

		// When no refill date exists yet, the clock starts now and no lives are granted on this
		// call.
		if (json["gameData"]["dateAndTime"].Value.Equals("null")) {
			json ["gameData"]["dateAndTime"].Value = Convert.ToString(DateTime.UtcNow);
			GameDate = json ["gameData"]["dateAndTime"].Value;
			return;
		}

		bool doneCompute = true;

		DateTime nowDateTime = DateTime.UtcNow;

		DateTime gameDate = DateTime.Parse(json ["gameData"]["dateAndTime"].Value);

		int getLivesTimeLimit = json ["gameData"]["limitToGetLives"].AsInt;

		// Both times are UTC, so the time-zone changes on the device do not shift the refill.
		long diff = nowDateTime.Ticks - gameDate.Ticks;
		elapsedSpan = new TimeSpan(diff);

		double min = elapsedSpan.TotalMinutes;
		int livesAdded = 0;

		// One life is counted for each whole limitToGetLives minutes elapsed, capped at 5 per
		// call. Example: with a limit of 30, 95 minutes gives 3 lives. With a limit of 0 or less,
		// the loop always reaches the cap of 5.
		do{
			min -= getLivesTimeLimit;

			if(min >= 0){
				++livesAdded;

				if(livesAdded >= 5){
					doneCompute = false;
				}
			} else {
				doneCompute = false;
			}

		} while(doneCompute);


		// The date is reset only when lives are added, so partial time keeps building up until
		// then. AddLives then restarts the clock, so the 5 leftover minutes from the example above
		// are dropped.
		if (livesAdded > 0) {
			AddLives(livesAdded);
		} 

	}

	//reduces lives by one, called when player dies
	public void ReduceLives(){

		// With unlimited lives, the count is never reduced.
		if (json ["gameData"]["unlimitedLives"].AsBool)
			return;

		// The count never goes below zero.
		if(json ["gameData"]["lives"].AsInt > 0){
			--json ["gameData"]["lives"].AsInt;
			SaveGameManager ();
		}
	}

	//adds lives by the amount player has been away from the game, the highest limit for lives is five
	//this method is called when player buys lives
	public void AddLives(int lives){
		// Lives only rise up to maxLivesWithTime. Example: with a max of 5 and 3 lives, adding 4
		// gives 5. If lives are already at or above the max, for example 6 from elixirs, they are
		// left unchanged.
		int maximumLives = json ["gameData"]["maxLivesWithTime"].AsInt;
		int livesCount = json ["gameData"]["lives"].AsInt;
		livesCount += lives;

		if (livesCount <= maximumLives) {
			json ["gameData"]["lives"].AsInt = livesCount;
		} else if (json ["gameData"]["lives"].AsInt < maximumLives) {
			json ["gameData"]["lives"].AsInt = maximumLives;
		}



		// The refill clock restarts on every call, even when the cap blocked the added lives.
		json ["gameData"]["dateAndTime"].Value = Convert.ToString(DateTime.UtcNow);
		SaveGameManager ();
	}

	//returns the time in which the next live will be give
	public int GetTimeLimit(){
		return json ["gameData"]["limitToGetLives"].AsInt;
	}

	//gets the live count from the json file
	public int GetLives(){
		return json["gameData"]["lives"].AsInt;
	}

	//bool values for sounds anf music, these can be toggled on and off
	public bool Sounds{
		get{ return json ["gameData"]["sounds"].AsBool; }
		set{ json ["gameData"]["sounds"].AsBool = value;
			SaveGameManager ();}
	}

	public bool Music{
		get { return json["gameData"]["music"].AsBool; }
		set { json["gameData"]["music"].AsBool = value;
			SaveGameManager ();}
	}

	//unlimited lives is a special option that can be purchased by the player with addvertising money (by watching a video)
	public bool UnlimitedLives{
		get { return json["gameData"]["unlimitedLives"].AsBool; }
	}

	//called when player exits the loevel through returning at the previous level path
	public void LevelCleared(int world, int level, int souls = 0, int time = 0, int score = 0){

		// Only a better souls result is kept, but currency below is paid for every soul collected
		// in this run.
		if (souls > json ["worlds"][world]["levels"][level]["collectedSouls"].AsInt) {//if souls collected beat previous souls played
			json["worlds"][world]["levels"][level]["collectedSouls"].AsInt = souls;

		}//we don't want to show an old high score, time or score

		//convert level souls into currency
		int value = Convert.ToInt32(souls * json["worlds"][world]["levels"][level]["multiplier"].AsDouble * json["gameData"]["colletedSoulValue"].AsInt);

		//add currency to total currency 
		AddCurrency (value);

		// Time and score are overwritten on every clear, not kept as a best.
		json["worlds"][world]["levels"][level]["time"].AsInt = time;

		json["worlds"][world]["levels"][level]["score"].AsInt = score;

		SaveGameManager ();
	}

	//converst total souls into gems
	public void ConvertSoulsToCurrency(int souls){
		int value = souls * json["gameData"]["colletedSoulValue"].AsInt;
		AddCurrency (value);
	}

	//gets the current souls coverted into gems
	public int GetSoulsCurrencyValue(int souls){
		// This needs SetCurrentLevel to have been called first, since it reads the multiplier of
		// CurrentLevel.
		return Convert.ToInt32(souls * CurrentLevel.Multiplier * json ["gameData"]["colletedSoulValue"].AsInt);
	}

	public void ResetAdsCounter(){
		json["gameData"]["counterToInterstitial"].AsInt = 0;
		SaveGameManager ();
	}

	public bool CheckAdsCounter(){
		// Interstitials show once counterToInterstitial reaches whenToShowInterstitial. Removed
		// ads always return false before anything is cached.
		int maxCount = json["gameData"]["whenToShowInterstitial"].AsInt;
		int currentCount = json ["gameData"]["counterToInterstitial"].AsInt;

		if (json ["gameData"] ["AdsRemoved"].AsBool) {
				return false;
		}

		if (currentCount >= maxCount) {
				// CacheInterstitial increments the counter, but ResetAdsCounter sets it back to 0
				// right after and saves.
				CacheInterstitial ();

				ResetAdsCounter ();

				return true;
		}

		return false;
	}

	//checks if a world has been cleared, i.e. all levels cleared and 100% souls collected
	public bool CheckCollectedSoulsVsMaxSouls(int world){
		
		int soulMaxTotal = 0;//total souls in a world

		int soulCollTotal = 0;//collected souls

		for (int i = 0; i < json ["worlds"][world]["levels"].Count; i++) {
			soulMaxTotal += json ["worlds"][world]["levels"][i]["maxSouls"].AsInt;
			soulCollTotal += json ["worlds"][world]["levels"][i]["collectedSouls"].AsInt;
		}

		// A world counts as complete only when the collected total exactly equals the maximum
		// total.
		if (soulMaxTotal == soulCollTotal)
			return true;

		return false;
	}

	//unlocks a level and a world if conditions are right
	public void UnlockLevel(int world, int level){

		// This one level id unlocks only after every soul in its world has been collected, so the
		// unlock can also switch back to false.
		if (json ["worlds"] [world] ["levels"] [level] ["id"].Value.Equals ("1_40_Final_Delusion")) {
			json ["worlds"] [world] ["levels"] [level] ["unlocked"].AsBool = CheckCollectedSoulsVsMaxSouls (world);
		} else {
			json ["worlds"] [world] ["levels"] [level] ["unlocked"].AsBool = true;
		}
		//if all levels in world are cleared and souls are maxed out, unlock next world
		if (CheckCollectedSoulsVsMaxSouls (0)) {
			json ["worlds"][0]["levels"][41]["unlocked"].AsBool = true;

		}


		SaveGameManager ();
	}

	//loads a level to class LevelInfo
	public LevelInfo LoadLevelInfo(int world, int level){
		bool clear = json ["worlds"][world]["levels"][level]["clear"].AsBool;
		string name = json ["worlds"][world]["levels"][level]["name"].Value;
		int maxSouls = json ["worlds"][world]["levels"][level]["maxSouls"].AsInt;
		int collectedSouls = json ["worlds"][world]["levels"][level]["collectedSouls"].AsInt;
		int time = json ["worlds"][world]["levels"][level]["time"].AsInt;
		bool unlocked = json ["worlds"][world]["levels"][level]["unlocked"].AsBool;
		int score = json ["worlds"][world]["levels"][level]["score"].AsInt;
		double multiplier = json ["worlds"][world]["levels"][level]["multiplier"].AsDouble;
		string id = json ["worlds"][world]["levels"][level]["id"].Value;

		return new LevelInfo (clear, name, maxSouls, collectedSouls,
		                      time, unlocked, score, world, level, multiplier, id);
	}

	//saves the whole game manager json to the player prefs file
	private void SaveGameManager(){
		// The whole JSON tree is serialized on every save. Values changed without a save, such as
		// the interstitial counter, are written at the next save.
		PlayerPrefs.SetString (dataKey, json.ToString ());
	}

	//used to pause the game when the level is starting or when player has pressed the pause button in game
	public void Pause(bool paused){
		if (paused) {
			// A timeScale of 0 freezes scaled time and physics, and stays in place until
			// Pause(false) is called.
			Time.timeScale = 0;
		} else {
			Time.timeScale = 1;
		}
	}

	//returns the item at specific index
	public GameItem GetGameItems(int index){
		return internalGameItems [index];
	}

	//returns a currency reward i.e. a google play item at an index
	public GameItem GetCurrencyRewards(int index){
		return internalCurrencyRewards [index];
	}

	//get currency amount from the json file
	public int GetCurrency(){
		return json ["gameData"]["currency"].AsInt;
	}

	//adds currency, used when player has converted souls to gems, or when 
	//purchasing gems through the shop
	public void AddCurrency(int value){
		int maxCurrency = json ["gameData"]["maxCurrency"].AsInt;
		int currentCurrency = json ["gameData"]["currency"].AsInt + value;

		// Currency is clamped at maxCurrency. Gems above the cap are lost.
		if(currentCurrency > maxCurrency){
			json ["gameData"]["currency"].AsInt = maxCurrency;
		}else {
			json ["gameData"]["currency"].AsInt = currentCurrency;
		}
		SaveGameManager ();
	}

	//shield is absorbed by the player, when player is not using the special weapon
	//the shield can be activated with F key on keyboard
	//shield protects the player from one hit in game
	public bool ShieldOn{
		get { return json["gameData"]["shieldOn"].AsBool; }
		set { json["gameData"]["shieldOn"].AsBool = value;
			SaveGameManager ();}
	}

	//get the shield count from the json file
	public int ShieldCount{
		get { return json ["gameData"]["shieldCount"].AsInt; }
	}

	//reduce a shield when used, called from the device manager
	public void ReduceShieldCount(){

		// The count is saved straight away, so a used shield cannot be recovered by restarting.
		--json["gameData"]["shieldCount"].AsInt;

		SaveGameManager ();
	}

	//buying an item, item returns count by multiplying the item at the store instance
	//and index number, returns true if purchase went through and deducts currency from the total
	//currency in the json file
	public bool BuyItem(GameItem item){
		bool success = false;

		int currentCurrency = json["gameData"]["currency"].AsInt;

		switch (item.Id) {
		case "elixir":
			// The item price is an in-game gem cost, parsed from its string with Convert.ToInt32.
			if(currentCurrency >= Convert.ToInt32(item.Price)){
				// Elixirs add lives with no maxLivesWithTime cap, unlike AddLives.
				json ["gameData"]["lives"].AsInt += item.Count;

				json["gameData"]["currency"].AsInt -= Convert.ToInt32(item.Price);
				success = true;
				SaveGameManager ();
			}
			break;
		case "shield":
			
			if(currentCurrency >= Convert.ToInt32(item.Price)){
				json ["gameData"]["shieldCount"].AsInt += item.Count;
				json["gameData"]["currency"].AsInt -= Convert.ToInt32(item.Price);
				success = true;
				SaveGameManager ();
			}
			break;
		case "unlimited":
			if(currentCurrency >= Convert.ToInt32(item.Price)){
				json["gameData"]["unlimitedLives"].AsBool = true;
				json["gameData"]["currency"].AsInt -= Convert.ToInt32(item.Price);
				success = true;
				SaveGameManager ();
			}
			break;
		}

		// An unknown id or too little currency returns false and changes nothing.
		return success;
	}

	//called when player presses a buy button in the shop, if item id is ads
	//it calles for an ad show, otherwise it calls the google play purchase method
	//giving it a google play item id which syncs with the paystore item
	public void BuyCurrency(GameItem item){

		// The item is kept so the ad completion handlers know how many gems to grant. Those
		// handlers clear it afterwards.
		this.Item = item;//reference to the item

		switch (item.Id) {
		case "ads":
			// "ads" goes through Unity Ads. Every other id is treated as a store product id.
			ShowUnityAd();
			break;
		default:
			PaymentManager.purchase(item.Id);
			break;
		}
	}

	//adds chartboost handlers for rewarded video, interstitial and payment handler
	private void AddHandlers(){
		Chartboost.didFailToLoadInterstitial += didFailToLoadInterstitial;
		Chartboost.didDismissInterstitial += didDismissInterstitial;
		Chartboost.didCloseInterstitial += didCloseInterstitial;
		Chartboost.didClickInterstitial += didClickInterstitial;
		Chartboost.didCacheInterstitial += didCacheInterstitial;
		Chartboost.shouldDisplayInterstitial += shouldDisplayInterstitial;
		Chartboost.didDisplayInterstitial += didDisplayInterstitial;
		
		Chartboost.didFailToRecordClick += didFailToRecordClick;
		
		//Video Delegates
		Chartboost.didFailToLoadRewardedVideo += didFailToLoadRewardedVideo;
		Chartboost.didDismissRewardedVideo += didDismissRewardedVideo;
		Chartboost.didCloseRewardedVideo += didCloseRewardedVideo;
		Chartboost.didClickRewardedVideo += didClickRewardedVideo;
		Chartboost.didCacheRewardedVideo += didCacheRewardedVideo;
		Chartboost.shouldDisplayRewardedVideo += shouldDisplayRewardedVideo;
		Chartboost.didCompleteRewardedVideo += didCompleteRewardedVideo;
		Chartboost.didDisplayRewardedVideo += didDisplayRewardedVideo;
		
		Chartboost.didPauseClickForConfirmation += didPauseClickForConfirmation;
		Chartboost.willDisplayVideo += willDisplayVideo;

		// Payment setup runs inside AddHandlers, so it happens once per Init.
		PaymentManager.init ();
	}

	//remove chartboost handlers and payment handlers
	private void RemoveHandlers(){
		Chartboost.didFailToLoadInterstitial -= didFailToLoadInterstitial;
		Chartboost.didDismissInterstitial -= didDismissInterstitial;
		Chartboost.didCloseInterstitial -= didCloseInterstitial;
		Chartboost.didClickInterstitial -= didClickInterstitial;
		Chartboost.didCacheInterstitial -= didCacheInterstitial;
		Chartboost.shouldDisplayInterstitial -= shouldDisplayInterstitial;
		Chartboost.didDisplayInterstitial -= didDisplayInterstitial;
		
		Chartboost.didFailToRecordClick -= didFailToRecordClick;
		
		//Video Delegates
		Chartboost.didFailToLoadRewardedVideo -= didFailToLoadRewardedVideo;
		Chartboost.didDismissRewardedVideo -= didDismissRewardedVideo;
		Chartboost.didCloseRewardedVideo -= didCloseRewardedVideo;
		Chartboost.didClickRewardedVideo -= didClickRewardedVideo;
		Chartboost.didCacheRewardedVideo -= didCacheRewardedVideo;
		Chartboost.shouldDisplayRewardedVideo -= shouldDisplayRewardedVideo;
		Chartboost.didCompleteRewardedVideo -= didCompleteRewardedVideo;
		Chartboost.didDisplayRewardedVideo -= didDisplayRewardedVideo;
		
		Chartboost.didPauseClickForConfirmation -= didPauseClickForConfirmation;
		Chartboost.willDisplayVideo -= willDisplayVideo;
	}

	#region ChartboostAdMethods

	//these methods are chartboost ad methods for interstitial and rewarded video ads

	public void CacheInterstitial(){
		Chartboost.cacheInterstitial (CBLocation.LevelComplete);

		// The counter is only changed in memory here. It persists at the next SaveGameManager.
		++json ["gameData"] ["counterToInterstitial"].AsInt;
	}

	public void ShowInterstitial(){
		Chartboost.showInterstitial (CBLocation.LevelStart);
		// The game stays paused until the interstitial closes, is dismissed or fails to load.
		Pause (true);
	}

	public void CacheRewardVideo(){
		Chartboost.cacheRewardedVideo (CBLocation.ItemStore);
	}

	public void ShowRewardVideo(){
		Chartboost.showRewardedVideo (CBLocation.ItemStore);
	}

	void didFailToLoadInterstitial(CBLocation location, CBImpressionError error) {

		ShowAds = false;

		Pause (false);
	}
	
	void didDismissInterstitial(CBLocation location) {
		ShowAds = false;
		Pause (false);
	}
	
	void didCloseInterstitial(CBLocation location) {
		ShowAds = false;
		Pause (false);
	}
	
	void didClickInterstitial(CBLocation location) {
	}
	
	void didCacheInterstitial(CBLocation location) {
	}
	
	bool shouldDisplayInterstitial(CBLocation location) {
		return true; // return false to prevent the CPM from Chartboost
	}
	
	void didDisplayInterstitial(CBLocation location) {
	}



	void didFailToRecordClick(CBLocation location, CBImpressionError error) {
	}



	void didFailToLoadRewardedVideo(CBLocation location, CBImpressionError error)
	{
		// The "no video" message shows only when no video had started. A failure during playback
		// just closes the window.
		if (!showingRewardVideo) {
			AndroidMessage.Create("No videos available", "There is no Award videos available at the moment. Please try again later");
		}

		showingRewardVideo = false;
		ShopUIController.instance.HideConfirmationWindow ();
	}

	void didDismissRewardedVideo(CBLocation location) {
		ShopUIController.instance.HideConfirmationWindow ();
		showingRewardVideo = false;
		AudioListener.volume = 1f;
	}
	
	void didCloseRewardedVideo(CBLocation location) {
		showingRewardVideo = false;
		ShopUIController.instance.HideConfirmationWindow ();
		AudioListener.volume = 1f;
	}
	
	void didClickRewardedVideo(CBLocation location) {
	}
	
	void didCacheRewardedVideo(CBLocation location) {
	}
	
	bool shouldDisplayRewardedVideo(CBLocation location) {
		return true; 
	}
	//players gets the reward
	void didCompleteRewardedVideo(CBLocation location, int reward) {
		// Audio is restored, since willDisplayVideo muted it.
		AudioListener.volume = 1f;
		// This needs Item to be set by BuyCurrency or the end-of-lives panel. The reward comes from the item count, not from
		// the reward value Chartboost passes in.
		AddCurrency (Item.Count);
		FireVideoAdEvent (GetLives (), ShieldCount, GetCurrency ());
		Item = null;
		ShopUIController.instance.TweenCurrencyPanel ();
	}
	
	void didDisplayRewardedVideo(CBLocation location) {
	}
	
	void didPauseClickForConfirmation() {
	}
	
	void willDisplayVideo(CBLocation location) {
		// This flag lets the rewarded-video failure handler tell a load failure from a failure
		// during playback.
		showingRewardVideo = true;
		AudioListener.volume = 0f;
	}

	#endregion

	//analytics section, sends information to unity analytics hub

	#region AnalyticsMethods

	public void FireDeathEvent(string sceneId, bool shieldUsed, Vector3 playerPos, string killerName, int livesLeft, float gps){
		string eventId = "gameOver";

		Dictionary<string, object> parameters = new Dictionary<string, object> ();

		parameters.Add ("scene", sceneId);
		// The Vector3 is passed as an object. How it is serialized is left to Unity Analytics.
		parameters.Add ("position", playerPos);
		parameters.Add ("killer", killerName);
		parameters.Add ("shieldUsed", shieldUsed);
		parameters.Add ("livesLeft", livesLeft);
		parameters.Add ("gemsPerSecond", gps);

		UnityEngine.Analytics.Analytics.CustomEvent (eventId, parameters);//send event 
	}

	public void FirePurchaseEvent(string itemId, int livesLeft, int shieldsLeft, int currency){
		string eventId = "itemPurchase";

		Dictionary<string, object> parameters = new Dictionary<string, object> ();

		parameters.Add ("item", itemId);
		parameters.Add ("livesLeft", livesLeft);
		parameters.Add ("shieldsLeft", shieldsLeft);
		parameters.Add ("currencyLeft", currency);

		UnityEngine.Analytics.Analytics.CustomEvent (eventId, parameters);//send event 
	}

	public void FireVictoryEvent(string sceneId, int soulsCollected, bool allSouls,
	                             bool shieldUsed, int timeSpent, int currencyGained, float gps){
		string eventId = "levelCleared";

		Dictionary<string, object> parameters = new Dictionary<string, object> ();

		parameters.Add ("scene", sceneId);
		parameters.Add ("soulsCollected", soulsCollected);
		parameters.Add ("allSouls", allSouls);
		parameters.Add ("shieldUsed", shieldUsed);
		parameters.Add ("timeSpent", timeSpent);
		parameters.Add ("currencyGained", currencyGained);
		parameters.Add ("gemsPerSecond", gps);

		UnityEngine.Analytics.Analytics.CustomEvent (eventId, parameters);//send event 
	}

	public void FireShopOpenEvent(int livesLeft, int shieldsLeft, int currency){
		string eventId = "shopOpened";
		
		Dictionary<string, object> parameters = new Dictionary<string, object> ();
		
		parameters.Add ("livesLeft", livesLeft);
		parameters.Add ("shieldsLeft", shieldsLeft);
		parameters.Add ("currency", currency);
		
		UnityEngine.Analytics.Analytics.CustomEvent (eventId, parameters);//send event
	}

	public void FireVideoAdEvent(int livesLeft, int shieldsLeft, int currency){
		string eventId = "videoAd";
		
		Dictionary<string, object> parameters = new Dictionary<string, object> ();

		parameters.Add ("livesLeft", livesLeft);
		parameters.Add ("shieldsLeft", shieldsLeft);
		parameters.Add ("currency", currency);
		
		UnityEngine.Analytics.Analytics.CustomEvent (eventId, parameters);//send event
	}

	public void ResetUserData(){
		// Both saves are deleted, so Init loads the bundled default.
		File.Delete (GAME_PATH);
		PlayerPrefs.DeleteKey (dataKey);
		// Init adds the Chartboost handlers again, so the existing ones are removed first.
		RemoveHandlers ();
		Init ();
	}

	#endregion

	//send ad to unity ads instance and calls the command from there
	void ShowUnityAd(){
		// ShowAd hands on the ad's result when the ad closes: only a finished ad grants the reward.
		UnityAdsManager.instance.ShowAd (finished => {
		if (finished) {
			FinishedVideoAdHandler(); 
		} else {
			NoUnityAdHandler();
		}
		});
	}

	//player gets the reward-used when successfully viewed an ad
	void FinishedVideoAdHandler(){
		AudioListener.volume = 1f;
		// As with Chartboost, this needs Item to be set by BuyCurrency.
		AddCurrency (Item.Count);
		FireVideoAdEvent (GetLives (), ShieldCount, GetCurrency ());
		Item = null;
		ShopUIController.instance.HideConfirmationWindow ();
		ShopUIController.instance.TweenCurrencyPanel ();
	}

	//when ad id has failed, no reward is issued and player is told that no videos are available at the moment
	void NoUnityAdHandler(){
		AndroidMessage.Create("No videos available", "There are no award videos available at the moment. Please try again later");
		ShopUIController.instance.HideConfirmationWindow ();
	}

}
