using System.ComponentModel.DataAnnotations;
using System.Runtime.CompilerServices;
using System.Windows;
using VebFramework;
using ZenveTec.Annotations;
using ZenveTec.Controllers;
using ZenveTec.MathsChannelFramework;
using ZenveTec.Settings;

namespace ZenveTec
{
}
