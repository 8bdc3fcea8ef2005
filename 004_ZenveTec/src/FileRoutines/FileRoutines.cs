using Racelogic.Core;
using ZenveTec.Settings;

namespace ZenveTec.FileRoutines
{
}
