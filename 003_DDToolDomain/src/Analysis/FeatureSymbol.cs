/*
 * Builds the display text for a feature from Body, Subscript and Index plus a channel index,
 * stored as DataContract members with private setters. Equality and the hash both use Body,
 * Subscript and ChannelIndex but not Index, so symbols that differ only in Index count as equal
 * and land in the same dictionary slot.
 */
using System.Runtime.Serialization;

namespace DDTool.Domain.Analysis
{
    [DataContract(Namespace = "")]
    public class FeatureSymbol
    {
        [DataMember]
        public string Body { get; private set; }
        [DataMember]
        public string Subscript { get; private set; }
        [DataMember]
        public string Index { get; private set; }
        [DataMember]
        public int ChannelIndex { get; private set; }

        public FeatureSymbol(string body, string subscript, string index, int channelIndex)
        {
            Body = body;
            Subscript = subscript;
            Index = index;
            // A channel index of 0 throws ArgumentOutOfRangeException, while negative values pass.
            if (channelIndex == 0)
            {
                throw new ArgumentOutOfRangeException();
            }
            ChannelIndex = channelIndex;
        }

        public string GetSymbolText()
        {
            // An empty or null Subscript returns Body alone even when Index is set: "a","","c"
            // gives "a", while "a","b","c" gives "a_b_c".
            if(string.IsNullOrEmpty(Subscript))
            {
                return Body;
            }

            if(string.IsNullOrEmpty(Index))
            {
                return Body + "_" + Subscript;
            }

            return $"{Body}_{Subscript}_{Index}";
        }

        public override bool Equals(object? obj)
        {
            var symbol = obj as FeatureSymbol;
            if(symbol == null)
            {
                return false;
            }

            return Body == symbol.Body
                && Subscript == symbol.Subscript
                && ChannelIndex == symbol.ChannelIndex;
        }

        public override int GetHashCode()
        {
            // Every branch leaves out Index, which matches Equals, and Body must be non-null or
            // this throws.
            if (Subscript != null && Index != null)
            {
                return Body.GetHashCode() ^ Subscript.GetHashCode()
                    ^ ChannelIndex.GetHashCode();
            }
            else if (Subscript != null && Index == null)
            {
                return Body.GetHashCode() ^ Subscript.GetHashCode()
                    ^ ChannelIndex.GetHashCode();
            }
            else if (Subscript == null && Index != null)
            {
                return Body.GetHashCode()
                    ^ ChannelIndex.GetHashCode();
            }
            else
            {
                return Body.GetHashCode() ^ ChannelIndex.GetHashCode();
            }
        }

        public static bool operator ==(FeatureSymbol? a, FeatureSymbol? b)
        {
            // The default comparer checks for nulls before calling the Equals override, so two
            // nulls are equal and null never equals a symbol.
            return EqualityComparer<FeatureSymbol>.Default.Equals(a, b);
        }

        public static bool operator !=(FeatureSymbol? a, FeatureSymbol? b)
        {
            return !EqualityComparer<FeatureSymbol>.Default.Equals(a, b);
        }
    }
}
