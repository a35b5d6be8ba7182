/*
 * Holds a fixed list of application GUIDs, which the static constructor fills once with a single
 * entry.
 */
using System;
using System.Collections.Generic;

internal static class GuidRegistry
{
    private static readonly List<Guid> DefaultListOfAppsWithLicensing;

    static GuidRegistry()
    {
        DefaultListOfAppsWithLicensing = new List<Guid>();

        //add new app ids here
        DefaultListOfAppsWithLicensing
            .Add(Guid.Parse ("87d535cd-e481-4cd9-80a8-2b2e88fd64a0"));
    }

    /// <summary>
    /// Returns the shared list itself, not a copy.
    /// </summary>
    public static List<Guid> GetRegisteredGuids() => DefaultListOfAppsWithLicensing;
}
