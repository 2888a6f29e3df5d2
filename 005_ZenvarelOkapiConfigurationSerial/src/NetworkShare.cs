/*
 * NetworkShare holds a share name, user and password in fields. The Password property passes
 * values through Coding.Encode on set and Coding.Code on get, while GetPassword and SetPassword
 * read and write the field directly.
 */
using Zenvarel.Milan.Configuration;
using Zenvarel.Okapi.Configuration.SerializeModel;

namespace Zenvarel.Okapi.Configuration.SerializeModel
{
    public class NetworkShare
    {
        string shareName, user, password;


        public NetworkShare() { }

        /// <summary>
        /// Stores password as given, without Coding.Encode, matching SetPassword rather than the
        /// Password setter.
        /// </summary>
        public NetworkShare(string shareName, string user, string password)
        {
            this.shareName = shareName;
            this.user = user;
            this.password = password;
        }

        public string ShareName
        {
            get { return shareName; }
            set { shareName = value; }
        }

        public string User
        {
            get { return user; }
            set { user = value; }
        }


        public string Password
        {
            // Returns Coding.Code of the stored field, whereas GetPassword returns the field
            // itself.
            get { return Coding.Code(this.password); }
            set { this.password = Coding.Encode(value); }
        }


        // no xml serialization
        public string GetPassword()
        {
            return this.password;
        }

        // no xml serialization
        public void SetPassword(string password)
        {
            // Writes the argument as it is, bypassing Coding.Encode, so a value read with
            // GetPassword can be restored unchanged.
            this.password = password;
        }
    }
}
