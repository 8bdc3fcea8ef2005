using System;
using System.Linq;
using System.Reflection;
using ZenveTec.Settings;

namespace ZenveTec;

/// <summary>
/// Read by reflection from CustomerLock enum fields, so each field that needs display text, a
/// config value or an image must carry one.
/// </summary>
[AttributeUsage(AttributeTargets.Field)]
public class CustomerAttribute(string displayName, string configFileValue, string imageName) : Attribute
{
    internal readonly string DisplayName = displayName;
    internal readonly string ConfigFileValue = configFileValue;
    internal readonly string ImageName = imageName;
}

public static class CustomerAttributeExtensionMethods
{
    public static string DisplayName(this CustomerLock @this)
    {
        // Returns null for a field with no CustomerAttribute, such as None if it has none.
        return GetCustomerAttribute(@this)?.DisplayName;
    }

    public static string ConfigFileValue(this CustomerLock @this)
    {
        return GetCustomerAttribute(@this)?.ConfigFileValue;
    }

    public static string Image(this CustomerLock @this)
    {
        return GetCustomerAttribute(@this)?.ImageName;
    }

    /// <summary>
    /// Every CustomerLock value needs a case here; a value added without one throws
    /// ArgumentException at run time.
    /// </summary>
    public static string ConfigurationText(this CustomerLock @this)
    {
        return @this switch
        {
            CustomerLock.None => null,
            CustomerLock.DormevioDemon => Properties.NotTranslated.GeneralSettingDodgeDemonOptions,
            CustomerLock.GR => Properties.NotTranslated.GeneralSettingSelrozoGROptions,
            CustomerLock.RaldeToAutomotive => Properties.NotTranslated.GeneralSettingRaldeToAutomotive,
            CustomerLock.BAC=> Properties.NotTranslated.GeneralSettingPrinoviaAutomotiveCompany,
            CustomerLock.SolderenRacing => Properties.NotTranslated.GeneralSettingSolderenRacing,
            _ => throw new ArgumentException($"CustomerLock.ConfigurationText() - Unhandled CustomerLock value : {@this}")
        };
    }

    private static CustomerAttribute GetCustomerAttribute(CustomerLock @this)
    {
        // Looks the field up by name, so a value that matches no named field gives an empty array
        // and null.
        var memberInfo = typeof (CustomerLock).GetMember(@this.ToString());
        if (memberInfo.Length > 0)
        {
            var customerAttribute= (CustomerAttribute) Attribute.GetCustomAttribute(memberInfo[0], typeof (CustomerAttribute));
            if (customerAttribute != null)
            {
                return customerAttribute;
            }
        }
        return null;
    }
}

public class Customer
{
    /// <summary>
    /// The checks run in a fixed order, so if several editions are licensed the first match wins,
    /// for example DormevioDemon over GR. Any product other than HD2 always gets None.
    /// </summary>
    internal static CustomerLock GetSupportedCustomer( ProductType product, int[] supportedFunctions )
    {
        if ( product == ProductType.HD2 )
        {
            if ( supportedFunctions.Contains( (int)Racelogic.Permissions.RegisteredFunction.DodgeHemiDemon ) )
            {
                return CustomerLock.DormevioDemon;
            }
                
            if (supportedFunctions.Contains((int)Racelogic.Permissions.RegisteredFunction.ZenveTecSelrozoGr))
            {
                return CustomerLock.GR;
            }

            if (supportedFunctions.Contains((int)Racelogic.Permissions.RegisteredFunction.SolderenRacingLimitedEdition))
            {
                return CustomerLock.SolderenRacing;
            }

            if ( supportedFunctions.Contains( (int)Racelogic.Permissions.RegisteredFunction.RaldeToAutomotiveLimitedEdition ) )
            {
                return CustomerLock.RaldeToAutomotive;
            }

            if ( supportedFunctions.Contains( (int)Racelogic.Permissions.RegisteredFunction.BAC ) )
            {
                return CustomerLock.BAC;
            }
        }

        return CustomerLock.None;
    }
}
