/// <summary>
/// Bundles optional values handed to a popup: text fields, a time value, and snapshots of game,
/// stage or user data. Constructors set condition, message and language to empty strings unless
/// given, and leave the references null. The GameInfo overload stores a copy made by GameInfo's
/// copy constructor instead of the live singleton.
/// </summary>
public class PopupParam
{
    public string name {get; set;} //profile
    public string language {get; set;} //profile
    public string message {get; set;} //conversation
    public string condition {get; set;} //condition
    
    
    public float  currentTime { get; set; }
    
    public GameInfo gameInfo{get;set;}
    public StageInfo stageInfo{get;set;}
    public SimpleUserInfo userInfo{get;set;}
    

    public PopupParam()
    {
        this.condition = string.Empty;
        this.message = string.Empty;
        this.language = string.Empty;
        this.currentTime = 0;
        this.userInfo = null;
        this.stageInfo = null;
        this.gameInfo = null;
    }
    
    public PopupParam(string condition)
    {
        this.condition = condition;
        this.message = string.Empty;
        this.language = string.Empty;
        this.currentTime = 0;
        this.stageInfo = null;
        this.userInfo = null;
        this.gameInfo = null;
    }
    
    public PopupParam(string condition, string message)
    {
        this.language = string.Empty;
        this.condition = condition;
        this.message = message;
        this.currentTime = 0;
        this.stageInfo = null;
        this.userInfo = null;
    }

    public PopupParam(GameInfo gameInfo, string condition) : this( condition)
    {
        // The copy shares its stage list with the source, so stage records still change with the
        // live data.
        this.gameInfo = new GameInfo(gameInfo);
    }
}
