/*
 * Kinds of HTTP authentication challenge; NONE is zero, the default value.
 */
namespace iPrint.Net.Security
{
    internal enum HTTPAuthChallengeEnum
    {
        AUTH_CHALLENGE_NONE,
        AUTH_CHALLENGE_BASIC,
        AUTH_CHALLENGE_DIGEST
    }
}
