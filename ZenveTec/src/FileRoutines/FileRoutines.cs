using Racelogic.Core;
using VebFramework;
using ZenveTec.Controllers;
using ZenveTec.Settings;

namespace ZenveTec.FileRoutines
{
}
