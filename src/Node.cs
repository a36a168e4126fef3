using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A level node on the world map. Start loads this node's LevelInfo from GameManager and sets its
/// sprite and markers. setLevelInfo, called when the node is chosen, fills the shared level panel
/// and records the node as the current level. setLevelInfo relies on the level that Start loaded.
/// </summary>
public class Node : MonoBehaviour {
	LevelInfo level;
	public int World, Level;
	public Sprite[] statusSprites;
	private Image img;
	public GameObject bossImage;
	public GameObject soulMarker;
	public LevelType type;
	public GameObject outOfLives;
	// Use this for initialization
	void Start () {
		img = GetComponent<Image>();
		level = GameManager.Instance.LoadLevelInfo(World, Level);
		if(level.Unlocked) {
			// statusSprites needs index 0 for the locked sprite and index 1 for the unlocked
			// sprite.
			img.sprite = statusSprites[1];
			if(bossImage != null) {
				bossImage.SetActive(true);
			}
			// The soul marker appears only on Normal levels where every soul has been collected.
			if(level.CollectedSouls >= level.MaxSouls && type == LevelType.Normal) {
				soulMarker.SetActive(true);
			}
		}
		else {
			img.sprite = statusSprites[0];
		}
	}
	public void setLevelInfo() {
		// The panel objects are looked up by name on each call, so objects named LevelName, Souls
		// and Start must exist in the scene.
		GameObject LName = GameObject.Find("LevelName");
		GameObject souls = GameObject.Find("Souls");
		GameObject startObj = GameObject.Find("Start");
		if(GameManager.Instance.GetLives() <= 0) {
			outOfLives.SetActive(true);
		}
		else {
			outOfLives.SetActive(false);
		}
		LName.GetComponent<Text>().text = level.LevelName;
		// The font size is reset on each call because the SpecialBoss text sets it to 21, and that
		// size would otherwise stay for the next node.
		souls.GetComponent<Text>().fontSize = 36;
		switch(type) {
			case LevelType.Normal:
				if(level.Unlocked) {
					souls.GetComponent<Text>().text="Collected souls: " + level.CollectedSouls + "/" + level.MaxSouls;
				}
				else {
					souls.GetComponent<Text>().text="These pages remain \nillegible for now...";
				}
				break;
			case LevelType.Cinematic:
				if(level.Unlocked) {
					souls.GetComponent<Text>().text="Watch the story unfold...";
				}
				else {
					souls.GetComponent<Text>().text="These pages remain \nillegible for now...";
				}
				break;
			case LevelType.SpecialBoss:
				if(level.Unlocked) {
					souls.GetComponent<Text>().text="Livid, as far down as where shame appears, \nWere the disconsolate shades within the ice, \nSetting their teeth unto the note of storks.";
					souls.GetComponent<Text>().fontSize = 21;

				}
				else {
					souls.GetComponent<Text>().text="Collect all souls \nto unlock... \nif you dare.";
				}
				break;
		}
		
		// Intro and Ending levels only need to be unlocked to start. Other levels also need at
		// least one life.
		if(level.ID.Contains("Intro") || level.ID.Contains("Ending")) {
			startObj.GetComponent<Button>().interactable = level.Unlocked;
		}
		else {
			if(level.Unlocked) {
				startObj.GetComponent<Button>().interactable = GameManager.Instance.GetLives() > 0;
			}
			else {
				startObj.GetComponent<Button>().interactable = false;
			}
		}
		GameManager.Instance.SetCurrentLevel(World, Level);
	}
}
