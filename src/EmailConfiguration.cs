/*
 * Holds the e-mail and password input rules; EmailService reads them, and falls back to a fresh
 * instance with these default values when no configured asset exists.
 */
using UnityEngine;

namespace PELSALIA.AoK
{
    /// <summary>
    /// Rules for the e-mail and password a player enters to save the account.
    /// </summary>
    [CreateAssetMenu(fileName = "EmailConfiguration", menuName = "Configurations/EmailConfiguration")]
    public class EmailConfiguration : ScriptableObject
    {
        [SerializeField] private string emailPattern = @"^[^@\s]+@[^@\s]+\.[^@\s]+$";
        /// <summary>
        /// Only rules out whitespace; the length limits are separate settings.
        /// </summary>
        [SerializeField] private string passwordPattern = @"^\S+$";
        [SerializeField] private int passwordMinLength = 6;
        [SerializeField] private int passwordMaxLength = 32;

        public string EmailPattern => emailPattern;
        public string PasswordPattern => passwordPattern;
        public int PasswordMinLength => passwordMinLength;
        public int PasswordMaxLength => passwordMaxLength;
    }
}
