/*
 * Wraps any failure from the crypted file store's Save or Load as the inner exception.
 */
using System;

namespace Galrivan.Mcn.Utils.UserAuthentification.Utils
{
    public class DataStoreAccessException : Exception
   {
      public DataStoreAccessException(Exception innerException) :
         base("Data store access error", innerException)
      {
      }
   }
}
