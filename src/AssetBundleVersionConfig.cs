/*
 * Parses a plain-text version list in which each line reads "bundleName:versionNumber", and
 * answers per-bundle version lookups. The private constructor leaves the two static factories,
 * Empty and ParseFromServerResponse, as the only way to get an instance, so the dictionary is
 * always set.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace PELSALIA.AoK
{
    public sealed class AssetBundleVersionConfig
    {
        class VersionEntry
        {
            public string Name;
            public uint VersionNumber;
        }


        Dictionary<string, VersionEntry> bundleToVersion;

        /// <summary>
        /// Returns false with version 0 for an unknown bundle, so a 0 alone cannot tell a missing
        /// entry from a listed version 0.
        /// </summary>
        public bool TryGetVersion( string bundleName, out uint version )
        {
            if( bundleToVersion.TryGetValue( bundleName, out var e ) )
            {
                version = e.VersionNumber;
                return true;
            }

            version = 0;
            return false;
        }

        AssetBundleVersionConfig() { }


        public static AssetBundleVersionConfig Empty => new AssetBundleVersionConfig() { bundleToVersion = new Dictionary<string, VersionEntry>() };

        public static AssetBundleVersionConfig ParseFromServerResponse( string serverMessage )
        {
            var dict = new Dictionary<string, VersionEntry>();
            using( var stringReader = new StringReader( serverMessage ) )
            {
                var currentLine = stringReader.ReadLine();
                while( currentLine != null )
                {
                    var splittedEntry = currentLine.Split( new char[] { ':' } );
                    // A blank line, or a name containing another colon, also fails this check and
                    // aborts the whole parse.
                    if( splittedEntry.Length != 2 )
                    {
                        GGLog.LogError( new AssetBundleLogVO( 5001, "Config from file is malformed.", string.Empty, 0u, null ), LogMessageType.Assets );
                        throw new ArgumentException( "Config from file is malformed." );
                    }

                    var entry = new VersionEntry
                    {
                        Name          = splittedEntry[0],
                        VersionNumber = uint.Parse( splittedEntry[1] )
                    };

                    // For example, "ui:3" stores ui with version 3. A repeated name makes Add
                    // throw ArgumentException.
                    dict.Add( entry.Name, entry );

                    currentLine = stringReader.ReadLine();
                }
            }


            return new AssetBundleVersionConfig() { bundleToVersion = dict };
        }
    }
}
