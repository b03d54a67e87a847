/*
 * Result of signing in: a token and its Expires_in lifetime value.
 */
using System;

namespace LorroTix.Models
{
    public class AuthenticationResponse
    {
        public int Expires_in { get; set; }

        public string Token { get; set; }
    }
}
