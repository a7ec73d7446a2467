/*
 * Changes the own profile picture optimistically. PredictClient remembers the current picture id
 * and shows the new one, and RollbackPrediction puts the remembered id back. A successful reply
 * needs no work because the change is already shown. A lost request leaves the predicted picture
 * in place.
 */
using Google.Protobuf;
using PELSALIA.AoK.Generated.Protobuf;

namespace PELSALIA.AoK
{
    /// <summary>
    /// Sets the own player's profile picture; shown at once and undone if the server refuses.
    /// </summary>
    public class ChoosePlayerProfilePictureServerAction : AServerAction<ChoosePlayerProfilePictureRequest, ChoosePlayerProfilePictureResponse>
    {
        private readonly long playerId;
        private readonly int profilePictureId;
        /// <summary>
        /// Not readonly because PredictClient fills it, not the constructor; RollbackPrediction
        /// relies on PredictClient having run first, or it would restore 0.
        /// </summary>
        private int previousProfilePictureId;

        public ChoosePlayerProfilePictureServerAction() { }

        private ChoosePlayerProfilePictureServerAction(int profilePictureId)
        {
            // The player id is taken at construction, so the request always targets the own
            // player.
            playerId = PlayerService.MyPlayerId;
            this.profilePictureId = profilePictureId;
        }

        public override int CommandId => 40;

        public override IMessage CreateRequestMessage()
        {
            return new ChoosePlayerProfilePictureRequest { PlayerId = playerId, ProfilePictureId = profilePictureId };
        }

        protected override void PredictClient()
        {
            // The old id must be read before UpdateProfilePicture overwrites it, or the rollback
            // would restore the new picture.
            previousProfilePictureId = PlayerService.MyPlayer.PlayerProfilePictureId;
            PlayerService.UpdateProfilePicture(profilePictureId);
        }

        protected override void RollbackPrediction()
        {
            PlayerService.UpdateProfilePicture(previousProfilePictureId);
        }

        protected override void HandleError(ChoosePlayerProfilePictureResponse message, StatusCode statusType) { }

        protected override void HandleResponse(ChoosePlayerProfilePictureResponse message) { }

        public override void HandleLostRequest() { }

        public static void Send(int profilePictureId)
        {
            NetworkService.Request(new ChoosePlayerProfilePictureServerAction(profilePictureId), false);
        }
    }
}
