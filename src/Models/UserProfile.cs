/*
 * Carries a single ReferralCode string for a user profile.
 */
using System;

namespace LorroTix.Models
{
    public class UserProfile
    {
        public string ReferralCode { get; set; }
    }
}
