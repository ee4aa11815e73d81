/*
 * Base user record: a name, kept unique by the collection, plus its salted password hash.
 */
using System;
using System.Xml.Serialization;

namespace Galrivan.Mcn.Utils.UserAuthentification.User
{
    [Serializable]
    public class UserIdentity
    {
        public string Name { get; set; }

        public ProtectedPassword ProtectedPassword { get; set; }
    }
}
