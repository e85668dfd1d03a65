/*
 * Carries the entered name and password with the ehLogOn event.
 */
using System;

namespace GeneralUserControls.Branding
{
    public class userAccount : EventArgs
    {
        public string Name { get; set; }
        public string Password { get; set; }

    }
}
