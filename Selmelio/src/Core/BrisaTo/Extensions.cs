/*
 * Reports whether an address, lowercased with the invariant culture, ends with "@" followed by the
 * Domain constant.
 */
using System;

namespace Selmelio.Core.BrisaTo
{
    public static class Extensions
    {
        public const string Domain = "partner-mail.example";

        public static bool IsBrisaToEmail(this string email) => email
            .ToLowerInvariant()
            .EndsWith("@" + Domain);
    }
}
