/*
 * Defines plain data holders for menus and progress: a MiddleItem group owns a list of SmallItem
 * entries, and there are standalone records for questions, categories and study charts. Most
 * subclasses add properties with domain names that read and write the inherited id, number and
 * name fields. For example, setting placeId and then reading id returns the same value. Some
 * groups also carry their own child list beside the inherited smallItemList.
 */
using System.Collections.Generic;
namespace Project.Common{
public class MiddleItem{
	public int id = 0;
	public int orderNo = 0;
	public string middleItemNameJp = "";
	public string middleItemNameEn = "";
	/// <summary>
	/// Starts empty, so a new group can be filled without a null check.
	/// </summary>
	public List<SmallItem> smallItemList = new List<SmallItem>();
}
public class SmallItem{
	public int smallItemNo = 0;
	public int id = 0;
	public string smallItemName = "";
	public int battery = 0;
	public int gold = 0;
	public int level = 0;
	public bool isClear = false;
	public bool isLearnClear = false;
	public bool isPracticeClear = false;
	public bool isTryClear = false;
	public int topicType = 0;
	public bool isPremiumLock = false;
	 public bool isUnLock = false;
	public string sceneName = "";
	public string comment = "";
	public int shareId = 0;
	/// <summary>
	/// Each SmallItem constructs its own five Reward instances, so two items never share a reward
	/// object.
	/// </summary>
	public Reward FirstReward = new Reward();
	public Reward LearnReward = new Reward();
	public Reward PracticeReward = new Reward();
    public Reward TryReward = new Reward();
	public Reward ConstantReward = new Reward();
}
public class PlaceInfo:MiddleItem{
	/// <summary>
	/// These three properties store nothing themselves; they are aliases for id, middleItemNameJp
	/// and middleItemNameEn.
	/// </summary>
	public int placeId{
		get { return id;}
		set { id = value;}
	}
	public string placeNameJp{
		get { return middleItemNameJp;}
		set { middleItemNameJp = value;}
	}
	public string placeNameEn{
		get { return middleItemNameEn;}
		set { middleItemNameEn = value;}
	}
	public PlayData.QuestGenre Genre = PlayData.QuestGenre.FoodDrinks;
	/// <summary>
	/// This list is separate from the inherited smallItemList, so adding a topic to one does not
	/// add it to the other.
	/// </summary>
	public List<SmallItem> topicList = new List<SmallItem>();
}
public class TopicInfo:SmallItem{
	public int topicNo{
		get { return smallItemNo;}
		set { smallItemNo = value;}
	}
	public int questId{
		get { return id;}
		set { id = value;}
	}
	public string questName{
		get { return smallItemName;}
		set { smallItemName = value;}
	}
}
public class CharLock{
	public int charId = 0;
	public bool isLock = false;
}
public class EpisodeInfo:MiddleItem{
	public int episodeId{
		get { return id;}
		set { id = value;}
	}
	public string episodeNameJp{
		get { return middleItemNameJp;}
		set { middleItemNameJp = value;}
	}
	public string episodeNameEn{
		get { return middleItemNameEn;}
		set { middleItemNameEn = value;}
	}
	public PlayData.Character character = PlayData.Character.Non;
	/// <summary>
	/// This list is typed as SceneInfo and is separate from the inherited smallItemList.
	/// </summary>
	public List<SceneInfo> sceneList = new List<SceneInfo>();
}
public class SceneInfo:SmallItem{
	public int storyNo{
		// The base qualifier reaches the same fields as the unqualified form used in the sibling
		// classes, because nothing here hides them.
		get { return base.smallItemNo;}
		set { base.smallItemNo = value;}
	}
	public int storyId{
		get { return base.id;}
		set { base.id = value;}
	}
	public string storyName{
		get { return base.smallItemName;}
		set { base.smallItemName = value;}
	}
}
public class PackInfo:SmallItem{
	public int packId{
		get { return id;}
		set { id = value;}
	}
	public string packName{
		get { return smallItemName;}
		set { smallItemName = value;}
	}
	//お気に入りフラグ
	public bool favoriteFlg = false;
	//レビューフラグ
	public bool reviewFlg = false;
}
public class QuestionInfo{
	public int questionNum = 0;
	public List<Question> questionList = new List<Question>();
}
public class Question{
	public string questionText = "";
	public string hintText = "";
	public int imageId = 0;
	public int dictionaryId = 0;
	public int packId = 0;
}
public class QuestionDetails{
	public int wordId = 0;
	public string choice = "";
	public string answerEn = "";
	public string answerJp = "";
	public string voiceText = "";
	public string juliusText = "";
}
public class SayItBook{
	public int id = 0;
}
public class SayItVocabraly:SayItBook{
	public int wordId{
		get { return id;}
		set { id = value;}
	}
	/// <summary>
	/// The default of 26 is declared separately in each SayIt subclass rather than in SayItBook.
	/// </summary>
	private int alphabetNumber = 26;
	public int AlphabetNumber{
		get{return alphabetNumber;}
		set{alphabetNumber = value;}
	}
}
public class SayItSentence:SayItBook{
	public int sentenceId{
		get { return id;}
		set { id = value;}
	}
	private int alphabetNumber = 26;
	public int AlphabetNumber{
		get{return alphabetNumber;}
		set{alphabetNumber = value;}
	}
}
public class LessonInfo:SmallItem{
	public int lessonId{
		get { return id;}
		set { id = value;}
	}
	public string lessonName{
		get { return smallItemName;}
		set { smallItemName = value;}
	}
	/// <summary>
	/// Unlike the aliased properties above, these are new fields that only LessonInfo has.
	/// </summary>
	public int genreId = 0;
	public int listOrder = 0;
	public int genreOrder = 0;
}
public class CategoryInfo{
	public int categoryId = 0;
	public int subCategoryId = 0;
	public int orderNo = 0;
}
public class SubCategoryInfo : MiddleItem{
	public int subCategoryId{
		get { return id;}
		set { id = value;}
	}
	public string categoryNameJp{
		get { return middleItemNameJp;}
		set { middleItemNameJp = value;}
	}
	public string categoryNameEn{
		get { return middleItemNameEn;}
		set { middleItemNameEn = value;}
	}
}
public class RoleplayTopicInfo:SmallItem{
	public int topicNo{
		get { return smallItemNo;}
		set { smallItemNo = value;}
	}
	public int questId{
		get { return id;}
		set { id = value;}
	}
	public string topicName{
		get { return smallItemName;}
		set { smallItemName = value;}
	}
}
public class SpecialPlaceInfo:MiddleItem{
	/// <summary>
	/// The type defaults to TouristInformation unless a caller sets it.
	/// </summary>
	public PlayData.SpecialType type = PlayData.SpecialType.TouristInformation;
	public int placeId{
		get { return id;}
		set { id = value;}
	}
	public string placeNameJp{
		get { return middleItemNameJp;}
		set { middleItemNameJp = value;}
	}
	public string placeNameEn{
		get { return middleItemNameEn;}
		set { middleItemNameEn = value;}
	}
	public List<SmallItem> topicList = new List<SmallItem>();
}
public class SpecialTopicInfo:SmallItem{
	public int topicNo{
		get { return smallItemNo;}
		set { smallItemNo = value;}
	}
	public int questId{
		get { return id;}
		set { id = value;}
	}
	public string questName{
		get { return smallItemName;}
		set { smallItemName = value;}
	}
}
public class MiniGameInfo:SmallItem{
	public int miniGameId{
		get { return id;}
		set { id = value;}
	}
	public string ruleName{
		get { return smallItemName;}
		set { smallItemName = value;}
	}
	/// <summary>
	/// This reward is separate from the five rewards inherited from SmallItem.
	/// </summary>
	public Reward reward = new Reward();
}
public class MiniGameLevelInfo:SmallItem{
	/// <summary>
	/// This property is an alias for id, not for the inherited level field. Setting miniGameLevel
	/// therefore overwrites the item's id.
	/// </summary>
	public int miniGameLevel{
		get { return id;}
		set { id = value;}
	}
	public string ruleName{
		get { return smallItemName;}
		set { smallItemName = value;}
	}
}
public class MiniGamePatternInfo:SmallItem{
	public int miniGamePatternID{
		get { return id;}
		set { id = value;}
	}
	public string ruleName{
		get { return smallItemName;}
		set { smallItemName = value;}
	}
}
public class MiniGamePackInfo:SmallItem{
	public int miniGamePackID{
		get { return id;}
		set { id = value;}
	}
	public string ruleName{
		get { return smallItemName;}
		set { smallItemName = value;}
	}
	public Reward reward = new Reward();
}
public class StudyChartMediumItem {
	/// <summary>
	/// These fields have no initializers, so they start at the int default of 0.
	/// </summary>
	public int contentsId;
	public int subContentsId;
	public int clearRate;
	public int nextView;
}
public class StudyChartSmallItem {
	public string labelName = "";
	public int mapIndex;
	/// <summary>
	/// Both values are stored as plain ints, and no ratio is computed from them in this class.
	/// </summary>
	public int denominator;
	public int molecule;
}
}
