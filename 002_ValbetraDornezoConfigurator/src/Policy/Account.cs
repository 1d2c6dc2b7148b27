/*
 * Holds a user's name, password and role, set once in the constructor, and checks a name and
 * password pair against them with Check.
 */
using System;

namespace Valbetra.Dornezo.Configurator.Policy
{
    /// <summary>
    /// Аккаунт пользователя.
    /// </summary>
    public class Account
    {
        private readonly string pw;

        public Account(string name, string password, Roles role)
        {
            if( name == null )
            {
                throw new ArgumentNullException(nameof(name));
            }

            // Null already fails above with ArgumentNullException, so this catches only the empty
            // string.
            if( string.IsNullOrEmpty(name) )
            {
                throw new ArgumentException("Argument 'name' is empty");
            }

            this.Name = name;
            this.pw   = password;
            this.Role = role;
        }

        public Roles  Role { get; }

        /// <summary>
        /// Имя пользователя.
        /// </summary>
        public string Name { get; }

        /// <summary>
        /// Проверка аккаунта.
        /// </summary>
        /// <param name="name">Имя пользователя.</param>
        /// <param name="password">Пароль.</param>
        /// <returns>True - доступ.</returns>
        public bool Check(string name, string password)
        {
            // Names are compared with string equality, so the match is case-sensitive.
            if( this.Name != name )
            {
                return false;
            }

            // With a null or empty stored password, any password passes once the name matches; for
            // example, Check(Name, "x") returns true.
            if( string.IsNullOrEmpty(this.pw) )
            {
                return true;
            }

            return this.pw == password;
        }
    }
}
