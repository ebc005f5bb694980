/// <summary>
/// Holds a player's identity and display fields; the copy constructor copies every field. name
/// prefers nickName, then facebookName, then a guest name, and its setter writes facebookName, so
/// setting name never overrides an existing nickName. MakeGuestName stores "Guest" plus uid from
/// its fourth character on into nickName and returns it, for example uid "abc123" gives "Guest123";
/// uid needs at least three characters, and a null uid returns nickName unchanged. Later reads
/// reuse the stored guest name.
/// </summary>
public class UserInfo
{
    #region variables

    public string uid;
    public string userId;
    public string type;

    public string nickName = string.Empty;
    public string facebookName = string.Empty;

    public int level;
    public int emblem;
    public int portrait;
    public string picture;

    #endregion variables
    
    #region methods
    public UserInfo()
    {
    }

    public UserInfo(UserInfo src)
    {
        uid = src.uid;
        userId = src.userId;
        type = src.type;
        level = src.level;
        emblem = src.emblem;
        portrait = src.portrait;

        nickName= src.nickName;
        facebookName = src.facebookName;
        picture = src.picture;
    }

    public string name
    {
        get
        {
            if (string.IsNullOrEmpty(nickName) == false)
                return nickName;

            if (string.IsNullOrEmpty(facebookName) == false)
                return facebookName;

            // Any type other than "facebook", including null, gets a guest name; a Facebook user
            // whose Facebook name is not known yet gets the empty string below.
            if (type == null || type != "facebook")
                return MakeGuestName();

            return string.Empty;
 
        }
        set
        {
            facebookName = value;
        }
    }

    public string MakeGuestName()
    {
        if (uid != null)
        {
            nickName = string.Format("Guest{0}", this.uid.Substring(3));
        }

        return nickName;
    }

    public string userType
    {
        set
        {
            type = value;
        }
    }
    #endregion methods
}
