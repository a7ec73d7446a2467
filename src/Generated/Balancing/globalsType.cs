namespace PELSALIA.AoK.Generated.Balancing
{
    /// <remarks/>
    [System.Serializable()]
    public class globalsType {

        /// <summary>
        /// Command ids of the coop actions; each value equals the CommandCode of the same command.
        /// </summary>
        public enum enumActionList {

            /// <remarks/>
            COOP_COLLECT_POINTS = 157,

            /// <remarks/>
            BUY_COOP_IMPROVEMENT = 164,

            /// <remarks/>
            BUY_COOP_BUFF = 165,

            /// <remarks/>
            COOP_INVITE = 195,

            /// <remarks/>
            COOP_INVITE_INFO = 197,

            /// <remarks/>
            COOP_INFO = 201,

            /// <remarks/>
            COOP_POINTS_INFO = 202,

            /// <remarks/>
            COOP_MEMBER_INFO = 203,

            /// <remarks/>
            COOP_INVENTORY_INFO = 207,

            /// <remarks/>
            COOP_IMPROVEMENT_INFO = 208,

            /// <remarks/>
            COOP_BUFF_INFO = 209,
        }
    }
}
