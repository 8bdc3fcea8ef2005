/*
 * Library filter choices, each labelled through a localized Resources description, with values
 * None = 0, Default = 1, Custom = 2.
 */
namespace ZenveTec
{
    using Racelogic.Core;
    using ZenveTec.Properties;

    /// <summary>
    /// Library filter options.
    /// </summary>
    public enum LibraryFilter
    {
        [LocalizableDescription(nameof(Resources.None), typeof(Resources))]
        None,

        [LocalizableDescription(nameof(Resources.Default), typeof(Resources))]
        Default,

        [LocalizableDescription(nameof(Resources.Custom), typeof(Resources))]
        Custom
    }
}
