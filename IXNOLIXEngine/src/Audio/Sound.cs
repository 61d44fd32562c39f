/*
 * Holds the playback settings for one sound and writes or reads them in a fixed field order
 * through the cue contexts. Serialize and the reading constructor must stay in step, field for
 * field.
 */
using System;
using Microsoft.Xna.Framework;
using Pixel3D;
using IXNOLIX.Engine;

namespace IXNOLIX.Engine.Audio
{
    public class Sound
    {
        public string path;

        public float? pitch;

        public float? pan;

        public float? volume;
        
        [Obsolete]
        public bool isLooped;

        /// <summary>
        /// If we are muted, the sound plays but remains silent
        /// </summary>
        public bool muted;

        public void Serialize(CueSerializeContext context)
        {
            context.bw.Write(this.path);
            context.bw.WriteNullableSingle(this.pitch);
            context.bw.WriteNullableSingle(this.pan);
            context.bw.WriteNullableSingle(this.volume);
            // isLooped is still written and read, so it keeps its slot in the stream layout.
            context.bw.WriteBoolean(this.isLooped);
            // The muted flag exists only from format version 4, so version 3 data ends after
            // isLooped; the reading constructor applies the same test at the matching step.
            if (context.Version >= 4)
                context.bw.WriteBoolean(this.muted);
        }

        public Sound(CueDeserializeContext context)
        {
            this.path = context.br.ReadString();
            this.pitch = context.br.ReadNullableSingle();
            this.pan = context.br.ReadNullableSingle();
            this.volume = context.br.ReadNullableSingle();
            this.isLooped = context.br.ReadBoolean();
            if (context.Version >= 4)
                this.muted = context.br.ReadBoolean();
        }

        public Sound() { }
    }
}
