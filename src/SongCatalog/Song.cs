/*
 * Describes one song as an editor-created asset whose public fields are read back through the
 * ISong getters. The MIDI JSON is parsed lazily: the first read of parsedJSON or GetParsedJSON
 * runs the parser on the JSON asset and caches the result, so later reads reuse it. The catalog
 * version lets the new-song marker and the song holder reason about catalog updates.
 */
using JetBrains.Annotations;
using UnityEngine;

namespace SongCatalog
{
    public interface ISong
    {
        string GetId();
        TextAsset GetJSON();
        string GetAccompanimentName();
        GuitarAppMidiEventParser.ParsingResult GetParsedJSON();
        string GetName();
        string GetArtist();
        bool GetIsTutoTrack();
        Song.SongType GetSongType();
        int GetCatalogVersion();
    }

    [CreateAssetMenu]
    public class Song : ScriptableObject, ISong
    {
        public enum SongType
        {
            Free,
            Unlockable,
            VIP,
        }

        public string id;
        public TextAsset JSON;
        public string accompanimentName;
        /// <summary>
        /// Nullable so the unparsed state can be told apart from a parsed result; the nullable form
        /// shows that ParsingResult is a value type.
        /// </summary>
        private GuitarAppMidiEventParser.ParsingResult? _parsedJSON;

        public string Name;
        public string artist ;
        /// <summary>
        /// Songs default to Unlockable unless the asset sets another type.
        /// </summary>
        public SongType type = SongType.Unlockable ;
        public bool isTutoTrack;
        public int catalogVersion;

        public string GetId()
        {
            return id;
        }

        public TextAsset GetJSON()
        {
            return JSON;
        }

        public string GetAccompanimentName()
        {
            return accompanimentName;
        }

        public GuitarAppMidiEventParser.ParsingResult parsedJSON
        {
            get
            {
                if (_parsedJSON != null)
                {
                    return _parsedJSON.Value;
                }

                _parsedJSON = GuitarAppMidiEventParser.ParseMidiFile(JSON);
                return _parsedJSON.Value;
            }
        }

        public GuitarAppMidiEventParser.ParsingResult GetParsedJSON()
        {
            return parsedJSON;
        }

        public string GetName()
        {
            return Name;
        }

        public string GetArtist()
        {
            return artist;
        }

        public bool GetIsTutoTrack()
        {
            return isTutoTrack;
        }

        public SongType GetSongType()
        {
            return type;
        }

        public int GetCatalogVersion()
        {
            return catalogVersion;
        }
    }
}
