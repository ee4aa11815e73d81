using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace Galrivan.Mcn.Utils.UserAuthentification.User
{
    /// <summary>
    /// Collection d'utilisateur de la DB d'authentification
    /// </summary>
    [Serializable]
    public class UsersCollection<U> where U : UserIdentity
    {
        /// <summary>
        /// Users starts as an empty list, so a new collection can be used and saved without setup.
        /// </summary>
        public UsersCollection()
        {
            Users = new List<U>();
        }


        public List<U> Users { get; set; }

        /// <summary>
        /// Renvoi un user portant le nom fourni
        /// Lance une exception si aucun user ne porte le nom fourni
        /// </summary>
        public U Get(string userName)
        {
            // Names compare with ordinal, case-sensitive equality. A null name matches only a user
            // whose Name is null.
            var user = Users.FirstOrDefault(x => x.Name == userName);
            if (user == null)
                throw new ArgumentException();

            return user;
        }

        /// <summary>
        /// Ajoute le user dans la collection à sauver
        /// </summary>
        public void Add(U newUser)
        {
            // Si un user porte le même nom on lance une exception car les noms de doivent pas
            // être dupliqués
            if (Users.Any(x => x.Name == newUser.Name))
            {
                // Rejecting duplicates keeps names unique, which Get and Remove rely on since they
                // act on the first match.
                throw new ArgumentException("User already exist!");
            }

            Users.Add(newUser);
        }

        /// <summary>
        /// Supprime un user de la collection portant le nom fourni
        /// Lance une exception si le nom ne correspond à aucun user dans la collection
        /// </summary>
        public void Remove(string userName)        
        {
            // Get throws for an unknown name, so Remove never silently does nothing.
            var user = Get(userName);
                   
            Users.Remove(user);
        }
        public void ClearAll()
        {
            Users.Clear();
        }
    }
}
