/*
 * Account log record with the event code fixed at 3000.
 */
using UnityEngine;

namespace PELSALIA.AoK
{
    public class AccountLogVO : AExtLogVO
    {
        public AccountLogVO(int subErrorID, string errorText) : base(3000, subErrorID, errorText)
        {
        }
    }
}
