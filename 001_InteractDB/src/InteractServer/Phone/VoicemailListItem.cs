using Fensatix.Utility.Media;

namespace Fensatix.Interact.Phone
{
    /// <summary>
    /// A row of the voicemail list.
    /// </summary>
    public interface VoicemailListItem
    {
        bool isHeader();

        string getPrimaryLabel();

        /// <summary>
        /// Unlike the primary label, this one varies with the given audio state and format.
        /// </summary>
        string getSecondaryLabel(AudioStateEnum.AudioState audioState, int format);
    }

    /// <summary>
    /// The contact that a voicemail's sender was matched to.
    /// </summary>
    public class MatchedContactInfo
    {
    }
}
