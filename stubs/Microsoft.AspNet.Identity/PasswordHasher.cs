// Stand-in for Microsoft.AspNet.Identity.Core (not served here): password hashes in the Identity 2 form that AspNetUsers.PasswordHash
// holds: base64 of a 0 byte, a 16-byte salt and the 32-byte PBKDF2 (HMAC-SHA1, 1000 rounds) key of the password.
using System;
using System.Security.Cryptography;

namespace Microsoft.AspNet.Identity
{
    /// <summary>
    /// Hashes passwords and checks them against hashes.
    /// </summary>
    public class PasswordHasher
    {
        private const int SaltSize = 16;
        private const int KeySize = 32;
        private const int Iterations = 1000;

        /// <summary>
        /// The hash of the password, with a new random salt.
        /// </summary>
        public virtual string HashPassword(string password)
        {
            using (var pbkdf2 = new Rfc2898DeriveBytes(password, SaltSize, Iterations))
            {
                var hash = new byte[1 + SaltSize + KeySize];
                Buffer.BlockCopy(pbkdf2.Salt, 0, hash, 1, SaltSize);
                Buffer.BlockCopy(pbkdf2.GetBytes(KeySize), 0, hash, 1 + SaltSize, KeySize);
                return Convert.ToBase64String(hash);
            }
        }

        /// <summary>
        /// Whether the password is the one the hash was made from.
        /// </summary>
        public virtual bool VerifyHashedPassword(string hashedPassword, string providedPassword)
        {
            var hash = Convert.FromBase64String(hashedPassword);
            if (hash.Length != 1 + SaltSize + KeySize || hash[0] != 0)
            {
                return false;
            }
            var salt = new byte[SaltSize];
            Buffer.BlockCopy(hash, 1, salt, 0, SaltSize);
            using (var pbkdf2 = new Rfc2898DeriveBytes(providedPassword, salt, Iterations))
            {
                var key = pbkdf2.GetBytes(KeySize);
                var difference = 0;
                for (var i = 0; i < KeySize; i++)
                {
                    difference |= key[i] ^ hash[1 + SaltSize + i];
                }
                return difference == 0;
            }
        }
    }
}
