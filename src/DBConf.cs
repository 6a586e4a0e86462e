/*
 * Holds the database server address, user ID and password as plain fields.
 */
namespace STMiddleBoxLabel
{
    public class DBConf
    {
        public string IP;
        public string UserID;
        public string Pwd;

        public DBConf()
        {
            
        }
    }
    
}
