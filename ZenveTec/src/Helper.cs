/*
 * Declares an empty public Helper class with no members.
 */
using Racelogic.Core;
using ZenveTec.Model.Element;
using ZenveTec.Settings;

namespace ZenveTec
{
    public class Helper
    {

    }
}
