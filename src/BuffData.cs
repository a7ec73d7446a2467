/*
 * Holds one buff: its identity (id, context, hierarchy level with an id, target effect with an id,
 * type id), its modifier values and an optional expiry. The constructor fixes identity and expiry,
 * and SetValues later sets the modifiers and resets the expiry, so a new instance keeps default
 * modifiers until SetValues is called. Expiry is stored as an absolute EndTimestamp on
 * TimeUtil.RealTimeSinceStartup, and RemainingTime is derived from it on every read. IsSameBuff
 * lets a server update decide whether values can change in place or the buff must be replaced.
 */
using PELSALIA.AoK.Generated.Protobuf;
using UnityEngine;

namespace PELSALIA.AoK
{
    public class BuffData
    {
        public int Id { get; }

        public BuffContextType Context { get; }

        public BuffHierarchyType Hierarchy { get; }

        public int HierarchyId { get; }

        public BuffTargetType TargetEffect { get; }

        public int TargetEffectId { get; }

        public double FactorMultiplication { get; private set; }

        public double FactorAddition { get; private set; }

        public double Addition { get; private set; }

        public double OnTop { get; private set; }

        public bool IsTimeLimitedBuff { get; private set; }

        /// <summary>
        /// Recomputed on each read. While EndTimestamp is still 0 this value turns negative as time
        /// passes.
        /// </summary>
        public float RemainingTime => EndTimestamp - TimeUtil.RealTimeSinceStartup;

        public int TypeId { get; private set; }

        public float EndTimestamp { get; private set; }

        public double FactorAdditionMultiplication { get; private set; }

        public double FactorAdditionMultiplicationTarget { get; private set; }



        public BuffData(int id,
                        BuffContextType context,
                        BuffHierarchyType hierarchy,
                        int hierarchyId,
                        BuffTargetType targetEffect,
                        int targetEffectId,
                        int typeId,
                        float remainingTime)
        {
            Id = id;
            Context = context;
            Hierarchy = hierarchy;
            HierarchyId = hierarchyId;
            TargetEffect = targetEffect;
            TargetEffectId = targetEffectId;

            TypeId = typeId;

            SetTimeLimitation(remainingTime);
        }


        public override string ToString()
        {
            // Remaining time prints as 0 while EndTimestamp is still 0, instead of a negative
            // value.
            return $"Buff[Context:{Context}, Hierarchy:{Hierarchy}{IdString(HierarchyId)}, TargetEffect:{TargetEffect}{IdString(TargetEffectId)}, Addition:{Addition}, FactorAddition:{FactorAddition}, FactorMultiplication:{FactorMultiplication}, OnTop:{OnTop}, TimeLimited: {IsTimeLimitedBuff} RemainingTime: {(!Mathf.Approximately(EndTimestamp, 0f) ? EndTimestamp - TimeUtil.RealTimeSinceStartup : 0f)}, FactorAdditionMultiplication:{FactorAdditionMultiplication}, FactorAdditionMultiplicationTarget:{FactorAdditionMultiplicationTarget}]";
        }


        private static string IdString(int id)
        {
            // Only positive ids are shown: 5 yields "(5)", while 0 or a negative id adds nothing.
            return id > 0 ? "(" + id + ")" : string.Empty;
        }


        public void SetValues(double factorMultiplication = 1.0f,
                              double factorAddition = 0,
                              double addition = 0,
                              double onTop = 0,
                              int remainingTime = 0,
                              double factorAdditionMultiplication = 0,
                              double factorAdditionMultiplicationTarget = 0)
        {
            FactorMultiplication = factorMultiplication;
            FactorAddition = factorAddition;
            FactorAdditionMultiplication = factorAdditionMultiplication;
            FactorAdditionMultiplicationTarget = factorAdditionMultiplicationTarget;
            Addition = addition;
            OnTop = onTop;

            SetTimeLimitation(remainingTime);
        }


        public void SetTypeId(int typeId)
        {
            TypeId = typeId;
        }


        public bool IsSameBuff(BuffParam buffParams)
        {
            // Only hierarchy, context and target are compared, so HierarchyId, TargetEffectId and
            // type id may differ and the buff still counts as the same.
            return (buffParams.Hierarchy == Hierarchy) && ( (buffParams.Context == Context)
                && (buffParams.Target == TargetEffect) );
        }


        private void SetTimeLimitation(float remainingTime)
        {
            // A remaining time of about zero marks the buff as not time-limited and leaves
            // EndTimestamp untouched. Any other value, negative ones included, sets an expiry: 30
            // at a current time of 500 gives EndTimestamp 530, and RemainingTime reads 20 ten
            // seconds later.
            if (Mathf.Approximately(remainingTime, 0))
            {
                IsTimeLimitedBuff = false;
                return;
            }

            EndTimestamp = TimeUtil.RealTimeSinceStartup + remainingTime;
            IsTimeLimitedBuff = true;
        }
    }
}
