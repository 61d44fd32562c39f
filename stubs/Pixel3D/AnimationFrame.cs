// Stand-in for the Pixel3D engine's AnimationFrame: one frame's timing, triggers, masks and attachment points; its art is a blank placeholder.

using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;
using Pixel3D.Animations.Serialization;

namespace Pixel3D.Animations
{
    public class AnimationFrame
    {
        /// <summary>Ticks the frame is shown for.</summary>
        public int delay = 1;
        public Position positionDelta;
        public Position shadowOffset;
        public bool SnapToGround;
        public bool canDrawLayersAboveSortedAttachees;
        public string cue;
        /// <summary>Null when the frame has no triggers.</summary>
        public List<string> triggers;
        /// <summary>No art is shipped: every frame has the one blank layer.</summary>
        public readonly List<Cel> layers = new List<Cel> { new Cel() };
        public readonly TagLookup<Mask> masks = new TagLookup<Mask>();
        public readonly TagLookup<Position> incomingAttachments = new TagLookup<Position>();
        public readonly TagLookup<OutgoingAttachment> outgoingAttachments = new TagLookup<OutgoingAttachment>();

        public AnimationFrame()
        {
        }

        /// <summary>
        /// The package layout: delay (Int32), positionDelta and shadowOffset (three Int32 each),
        /// SnapToGround (Boolean), cue (nullable string), an Int32 count of trigger strings, then an
        /// Int32 count of masks, each a TagSet and its MaskData (OffsetX, OffsetY, Width, Height as
        /// Int32, then the packed words from the context's mask reader), then an Int32 count of
        /// incoming attachments, each a TagSet and three Int32, then an Int32 count of outgoing
        /// attachments, each a TagSet and an OutgoingAttachment.
        /// </summary>
        public AnimationFrame(AnimationDeserializeContext context)
        {
            BinaryReader br = context.br;
            delay = br.ReadInt32();
            positionDelta = br.ReadPosition();
            shadowOffset = br.ReadPosition();
            SnapToGround = br.ReadBoolean();
            cue = br.ReadNullableString();
            int triggerCount = br.ReadInt32();
            if (triggerCount > 0)
            {
                triggers = new List<string>();
                for (int i = 0; i < triggerCount; i++)
                {
                    triggers.Add(br.ReadString());
                }
            }
            int maskCount = br.ReadInt32();
            for (int i = 0; i < maskCount; i++)
            {
                TagSet tags = context.ReadTagSet();
                masks.Add(tags, new Mask { maskData = context.ReadMaskData() });
            }
            int attachmentCount = br.ReadInt32();
            for (int i = 0; i < attachmentCount; i++)
            {
                TagSet tags = context.ReadTagSet();
                incomingAttachments.Add(tags, br.ReadPosition());
            }
            int outgoingCount = br.ReadInt32();
            for (int i = 0; i < outgoingCount; i++)
            {
                TagSet tags = context.ReadTagSet();
                outgoingAttachments.Add(tags, new OutgoingAttachment(context));
            }
        }

        public void Serialize(AnimationSerializeContext context)
        {
            BinaryWriter bw = context.bw;
            bw.Write(delay);
            bw.Write(positionDelta);
            bw.Write(shadowOffset);
            bw.Write(SnapToGround);
            bw.WriteNullableString(cue);
            bw.Write(triggers == null ? 0 : triggers.Count);
            if (triggers != null)
            {
                foreach (string trigger in triggers)
                {
                    bw.Write(trigger);
                }
            }
            bw.Write(masks.Count);
            foreach (KeyValuePair<TagSet, Mask> entry in masks)
            {
                context.WriteTagSet(entry.Key);
                context.WriteMaskData(entry.Value.maskData);
            }
            bw.Write(incomingAttachments.Count);
            foreach (KeyValuePair<TagSet, Position> entry in incomingAttachments)
            {
                context.WriteTagSet(entry.Key);
                bw.Write(entry.Value);
            }
            bw.Write(outgoingAttachments.Count);
            foreach (KeyValuePair<TagSet, OutgoingAttachment> entry in outgoingAttachments)
            {
                context.WriteTagSet(entry.Key);
                entry.Value.Serialize(context);
            }
        }

        public Cel firstLayer
        {
            get { return layers[0]; }
        }

        /// <summary>
        /// No art is shipped, so this draws the blank placeholder (in white when no colour is given)
        /// whichever layers are asked for: reverse mirrors it on X, forceShowGameFromAncestors and
        /// lightingLayer choose among layers that a placeholder does not have.
        /// </summary>
        public void Draw(DrawContext drawContext, Position position, bool reverse = false, Color? color = null, bool forceShowGameFromAncestors = false, bool lightingLayer = false)
        {
            drawContext.DrawPlaceholder(position, color ?? Color.White);
        }

        public void DrawBeforeAttachment(DrawContext drawContext, Position position, bool flipX, Color color)
        {
            Draw(drawContext, position, flipX, color);
        }

        /// <summary>Everything was drawn before the attachment.</summary>
        public void DrawAfterAttachment(DrawContext drawContext, Position position, bool flipX, Color color)
        {
        }

        /// <summary>Frames have no shadow-receiving heightmaps without art, so none are added.</summary>
        public void GetShadowReceiverHeightmapViews(Position position, bool flipX, List<HeightmapView> output)
        {
        }
    }
}
