using System;
using System.Collections.Generic;
using System.Text;
using NAudio.Wave;

namespace Ixnerix.Breezer
{
    /// <summary>
    /// NAudio's WAV reader with cue points, extended with what a loop library keeps in a WAV
    /// file: the LIST/INFO text tags and the ACID loop chunk (tempo, beats, root note).
    /// </summary>
    public class CueWaveFileReader : NAudio.Wave.CueWaveFileReader
    {
        private readonly Dictionary<string, string> tags = new Dictionary<string, string>();
        private readonly Dictionary<string, object> acidMetadata = new Dictionary<string, object>();
        private readonly Dictionary<string, object> mumaMetadata = new Dictionary<string, object>();

        public CueWaveFileReader(string fileName)
            : base(fileName)
        {
            foreach (RiffChunk chunk in ExtraChunks)
            {
                string id = chunk.IdentifierAsString;
                if (id == "LIST")
                    ReadInfoTags(GetChunkData(chunk));
                else if (id == "acid")
                    ReadAcid(GetChunkData(chunk));
            }
        }

        /// <summary>
        /// The INFO text tags by their four-letter id (INAM, IART, ICMT...); null when the file
        /// has none.
        /// </summary>
        public Dictionary<string, string> Tags
        {
            get { return tags.Count > 0 ? tags : null; }
        }

        public bool HasAcidMetadata
        {
            get { return acidMetadata.Count > 0; }
        }

        /// <summary>
        /// The ACID chunk: Tempo (BPM), Beats, RootNote, MeterNumerator, MeterDenominator.
        /// </summary>
        public Dictionary<string, object> AcidMetadata
        {
            get { return acidMetadata; }
        }

        /// <summary>
        /// The tempo metadata of other loop tools; this reader decodes none of them, so it stays
        /// empty.
        /// </summary>
        public bool HasMumaMetadata
        {
            get { return mumaMetadata.Count > 0; }
        }

        public Dictionary<string, object> MumaMetadata
        {
            get { return mumaMetadata; }
        }

        private void ReadInfoTags(byte[] data)
        {
            if (data.Length < 4 || Encoding.ASCII.GetString(data, 0, 4) != "INFO") return;
            int offset = 4;
            while (offset + 8 <= data.Length)
            {
                string id = Encoding.ASCII.GetString(data, offset, 4);
                int size = BitConverter.ToInt32(data, offset + 4);
                offset += 8;
                if (size < 0 || offset + size > data.Length) break;
                tags[id] = Encoding.UTF8.GetString(data, offset, size).TrimEnd('\0');
                // Sub-chunks are padded to an even length.
                offset += size + (size & 1);
            }
        }

        private void ReadAcid(byte[] data)
        {
            if (data.Length < 24) return;
            acidMetadata["RootNote"] = BitConverter.ToUInt16(data, 4);
            acidMetadata["Beats"] = BitConverter.ToInt32(data, 12);
            acidMetadata["MeterDenominator"] = BitConverter.ToUInt16(data, 16);
            acidMetadata["MeterNumerator"] = BitConverter.ToUInt16(data, 18);
            acidMetadata["Tempo"] = BitConverter.ToSingle(data, 20);
        }
    }
}
