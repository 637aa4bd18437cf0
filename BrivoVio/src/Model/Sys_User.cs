/*
 * Holds a user's name, code, ID, password and flags; IsLogin starts false.
 */
namespace BrivoVio.Model
{
    public class Sys_User : BaseModel
    {
        public string UserName;
            public string UserCode;
            public string UserID;
            public string UserPassword;
            public bool AllowUsed;
            public bool IsLogin = false;
    }
}
