using System.ComponentModel.DataAnnotations;
using System.Runtime.CompilerServices;
using System.Windows;
using ZenveTec.Settings;

namespace ZenveTec
{
}
