/*
 * Builds client-side coop project records from balancing data and merges server project-type info
 * into them. CoopProjectsFactory creates default records from balancing entries, lets server
 * parameters overwrite completions and difficulty, and turns member point parameters into
 * contribution records. CoopProjectTypeInfoServerAction asks the server for per-type project info
 * for the local coop. Its reply handler looks up each type locally, creates any missing one
 * through the factory, applies the server data and then asks the projects service to update.
 */
using System;
using PELSALIA.AoK.Generated.Balancing;
using PELSALIA.AoK.Generated.Protobuf;

namespace PELSALIA.AoK {
    public static class CoopProjectsFactory {
        /// <summary>
        /// Every new record starts with no completions, not running, not selected and difficulty 1.
        /// The picture name embeds the type id, so id 7 gives "ProjectImage_7_Gfx".
        /// </summary>
        private static CoopProjectData BuildFromBalancing(coopProjectType projectType) {
            
            return new CoopProjectData {
                                           Completions = 0,
                                           IsRunning = false,
                                           IsSelected = false,
                                           PossibleDifficulty = 1,
                                           ProjectTypeId = projectType.id,
                                           ProjectPictureName = $"ProjectImage_{projectType.id}_Gfx",
                                           RequiredCoopLevel = projectType.requCoopLevel
                                       };
        }

        /// <summary>
        /// Produces one record per balancing entry, in the order of the balancing data.
        /// </summary>
        public static CoopProjectData[] BuildRawBalancingProjects() {
            var projectTypes = BalancingDataService.GetBalancingData<coopProjectType>();
            var projects = new CoopProjectData[projectTypes.Length];
            for(int i = 0; i < projectTypes.Length; i++) {
                projects[i] = BuildFromBalancing(projectTypes[i]);
            }
            return projects;
        }

        /// <summary>
        /// A linear search that returns the first entry whose id matches. With no match the out
        /// value is null and the result is false.
        /// </summary>
        public static bool TryToCreateBalancingRaw(int typeId, out CoopProjectData projectData) {
            var projectTypes = BalancingDataService.GetBalancingData<coopProjectType>();
            for(int i = 0; i < projectTypes.Length; i++) {
                if(projectTypes[i].id == typeId) {
                    projectData = BuildFromBalancing(projectTypes[i]);
                    return true;
                }
            }
            projectData = null;
            return false;
        }

        /// <summary>
        /// This extension method overwrites completions and maximum difficulty with the server's
        /// values and flags the record as updated.
        /// </summary>
        public static void AddData(this CoopProjectData projectData, CoopProjectTypeParam projectTypeParam) {
            projectData.WasUpdated = true;
            projectData.Completions = projectTypeParam.Completions;
            projectData.PossibleDifficulty = projectTypeParam.MaxDifficulty;
        }

        /// <summary>
        /// The index defaults to 0 when the caller gives none.
        /// </summary>
        public static CoopProjectContributionRecord BuildContribution(CoopMemberPointsParam coopMemberPoints, int index = 0) {
            var contributionRecord = new CoopProjectContributionRecord {
                                                                           Playername = coopMemberPoints.Name,
                                                                           Points = coopMemberPoints.Amount,
                                                                           Index = index
                                                                       };
            return contributionRecord;
        }
    }

    public class CoopProjectTypeInfoServerAction : AServerAction<CoopProjectTypeInfoRequest, CoopProjectTypeInfoResponse> {
        private readonly long playerId;
        private readonly long coopId;

        public CoopProjectTypeInfoServerAction() {}

        /// <summary>
        /// Both ids are read from the services at construction time, and only a success callback is
        /// passed to the base.
        /// </summary>
        private CoopProjectTypeInfoServerAction(Action successAction) : base(successAction) {
            this.playerId = PlayerService.MyPlayerId;
            this.coopId = CoopService.MyCoopId;
        }

        public override int CommandId {
            get { return 205; }
        }

        protected override void PredictClient() { }

        protected override void RollbackPrediction() { }

        public override void HandleLostRequest() { }

        public override Google.Protobuf.IMessage CreateRequestMessage() {
            return new CoopProjectTypeInfoRequest {
                PlayerId = this.playerId,
                CoopId = this.coopId
            };
        }

        protected override void HandleResponse(CoopProjectTypeInfoResponse message) {
            // Every locally known project is flagged as updated before any server data is applied.
            var localProjectData = CoopProjectsService.GetAllProjects();
            for(int i = 0; i < localProjectData.Length; i++) {
                localProjectData[i].WasUpdated = true;
            }
            
            // Each server entry is matched to its local project by type id.
            for(int i = 0; i < message.Type.Count; i++) {
                var serverData = message.Type[i];
                var localData = CoopProjectsService.GetProject(serverData.TypeId);
                if(localData == null) {
                    // A type missing locally is built from balancing data and stored with the
                    // others.
                    if(!CoopProjectsFactory.TryToCreateBalancingRaw(serverData.TypeId, out localData)) {
                        GGLog.LogWarning("Got server data for unknown project: " + serverData.TypeId, LogMessageType.Balancing);
                        // An unknown type stops the loop, so any entries after it in the reply are
                        // not applied; UpdateCoopProjects still runs afterwards.
                        break;
                    }
                    // The new record is handed to the model before the server data is merged into
                    // it.
                    CoopProjectsModel.SetProject(localData, false);
                }
                
                CoopProjectsFactory.AddData(localData, serverData);
            }

            // This runs once after all entries, whether or not the loop ended early.
            CoopProjectsService.UpdateCoopProjects();
        }

        protected override void HandleError(CoopProjectTypeInfoResponse message, StatusCode statusType) { }

        public static void Send(Action successAction) {
            NetworkService.Request(new CoopProjectTypeInfoServerAction(successAction));
        }
    }
}
