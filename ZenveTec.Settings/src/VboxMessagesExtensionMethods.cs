using System;
using System.Reflection;
using static ZenveTec.Settings.FileRoutines.Save;

namespace ZenveTec.Settings
{
    /// <summary>
    /// Extension methods for <see cref="VboxMessages"/> enumeration.
    /// </summary>
    public static class VboxMessagesExtensionMethods
    {
        /// <summary>
        /// Gets the identifier.
        /// </summary>
        /// <param name="this">The enumeration.</param>
        /// <returns>The identifier.</returns>
        public static int Identifier(this VboxMessages @this)
        {
            // Members without a VBoxMessagesAttribute give identifier 0, so 0 cannot tell a
            // missing attribute from a real zero.
            VBoxMessagesAttribute attributes = GetAttributes(@this);
            if (attributes == null)
            {
                return 0;
            }

            return attributes.Identifier;
        }

        /// <summary>
        /// Gets a value indicating whether this instance is extended.
        /// </summary>
        /// <param name="this">The enumeration.</param>
        /// <returns>Whether the identifier is extended.</returns>
        public static bool IsExtended(this VboxMessages @this)
        {
            VBoxMessagesAttribute attributes = GetAttributes(@this);
            if (attributes == null)
            {
                // Members without the attribute report a standard identifier.
                return false;
            }

            return attributes.IsExtended;
        }

        private static VBoxMessagesAttribute GetAttributes(this VboxMessages @this)
        {
            // Looks the member up by name; an undefined numeric value has no member, so null is
            // returned and callers use their defaults.
            MemberInfo[] memInfo = typeof(VboxMessages).GetMember(@this.ToString());
            if (memInfo.Length > 0)
            {
                if (Attribute.GetCustomAttribute(memInfo[0], typeof(VBoxMessagesAttribute)) is VBoxMessagesAttribute attribute)
                {
                    return attribute;
                }
            }

            return null;
        }
    }
}
