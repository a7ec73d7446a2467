/*
 * Maps Unity's Application.internetReachability onto NetworkReachabilityStatus and caches the
 * result so the platform is not queried on every read. While the cached status is reachable, reads
 * return it until the call counter reaches its limit. A NotReachable status is re-read on every
 * call, so a restored connection is picked up at once.
 */
using Core.Net;
using UnityEngine;

namespace PELSALIA.AoK
{
    public class GameInternetReachabilityProvider : IReachabilityStatusProvider
    {
        private const int kReadReachabilityEveryXCalls = 120;

        private int callCount;
        private NetworkReachabilityStatus lastReachabilityStatus;

        public NetworkReachabilityStatus InternetReachability {
            get {
                // check if enough calls have been made
                if (lastReachabilityStatus != NetworkReachabilityStatus.NotReachable && callCount < kReadReachabilityEveryXCalls) {
                    callCount++;
                    return lastReachabilityStatus;
                }

                NetworkReachabilityStatus newReachability;
                switch (Application.internetReachability) {
                    case NetworkReachability.NotReachable:
                        newReachability = NetworkReachabilityStatus.NotReachable;
                        break;
                    case NetworkReachability.ReachableViaCarrierDataNetwork:
                        newReachability = NetworkReachabilityStatus.ReachableViaCarrierDataNetwork;
                        break;
                    case NetworkReachability.ReachableViaLocalAreaNetwork:
                        newReachability = NetworkReachabilityStatus.ReachableViaLocalAreaNetwork;
                        break;
                    // Any value outside the three known cases is treated as NotReachable.
                    default:
                        newReachability = NetworkReachabilityStatus.NotReachable;
                        break;
                }

                lastReachabilityStatus = newReachability;
                callCount = 0;
                return newReachability;
			}
        }
    }
}
