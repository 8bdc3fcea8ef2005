/*
 * Host application kinds carried in RequestHostApplicationTypeMessage replies.
 */
namespace VBoxVideo.Shared;

public enum HostApplicationType
{
    Unknown,
    UnDefined,
    HD2,
    HDLite,
}
