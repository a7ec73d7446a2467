/*
 * Represents a combined buff as six numeric terms and applies them to a value in a fixed order:
 * addition, then one percentage factor, then a multiplier, then a flat on-top amount. Instances
 * come from a small static pool through Create or Combine and go back through ReturnToPool, which
 * resets them to the neutral buff. Add folds one BuffData into the running totals by the same
 * rules Combine uses for two GameBuffs: multipliers multiply and every other term sums.
 */
using System.Collections.Generic;

namespace PELSALIA.AoK
{
    public class GameBuff
    {
        /// <summary>
        /// Instances returned once the pool holds this many are left for garbage collection.
        /// </summary>
        private const int kMaxPoolSize = 20;
        private readonly static Stack<GameBuff> pool = new Stack<GameBuff>();

        private double FactorMultiplication;
        public double FactorAdditionMultiplication;
        public double FactorAdditionMultiplicationTarget;
        public double FactorAddition;
        public double Addition;
        private double OnTop;

        public int Version;
        
        /// <summary>
        /// A new instance is the neutral buff: multiplier 1 and every other term 0, so ApplyTo
        /// returns its input unchanged.
        /// </summary>
        private GameBuff()
        {
            FactorMultiplication = 1;
        }

        /// <summary>
        /// Pooled instances were reset by ReturnToPool, so both sources give a neutral buff.
        /// </summary>
        public static GameBuff Create()
        {
            return pool.Count > 0 ?  pool.Pop() : new GameBuff();
        }

        public static GameBuff Create(double factorMultiplication, double factorAddition, double addition, double onTop, double factorAdditionMultiplication, double factorAdditionMultiplicationTarget)
        {
            GameBuff gameBuff = pool.Count > 0 ?  pool.Pop() : new GameBuff();
            gameBuff.FactorMultiplication = factorMultiplication;
            gameBuff.FactorAddition = factorAddition;
            gameBuff.Addition = addition;
            gameBuff.OnTop = onTop;
            gameBuff.FactorAdditionMultiplication = factorAdditionMultiplication;
            gameBuff.FactorAdditionMultiplicationTarget = factorAdditionMultiplicationTarget;
            return gameBuff;
        }

        /// <summary>
        /// Neither input is changed or returned to the pool, and the caller owns the new instance.
        /// Version is not combined, so it stays 0.
        /// </summary>
        public static GameBuff Combine(GameBuff buff1, GameBuff buff2)
        {
            GameBuff newBuff = Create();
            newBuff.FactorMultiplication    = buff1.FactorMultiplication * buff2.FactorMultiplication;
            newBuff.FactorAddition          = buff1.FactorAddition + buff2.FactorAddition;
            newBuff.Addition                = buff1.Addition + buff2.Addition;
            newBuff.OnTop                   = buff1.OnTop + buff2.OnTop;
            newBuff.FactorAdditionMultiplication = buff1.FactorAdditionMultiplication + buff2.FactorAdditionMultiplication;
            newBuff.FactorAdditionMultiplicationTarget = buff1.FactorAdditionMultiplicationTarget + buff2.FactorAdditionMultiplicationTarget;
            return newBuff;
        }

        /// <summary>
        /// Every term is reset, Version included, before the push, so the next Create starts
        /// neutral. The caller must stop using the instance, because a later Create may hand it out
        /// again.
        /// </summary>
        public void ReturnToPool()
        {
            FactorMultiplication = 1;
            FactorAddition = 0;
            Addition = 0;
            OnTop = 0;
            FactorAdditionMultiplication = 0;
            FactorAdditionMultiplicationTarget = 0;
            Version = 0;
            if (pool.Count < kMaxPoolSize)
            {
                pool.Push(this);
            }
        }

        public void Add(BuffData other)
        {
            FactorMultiplication = FactorMultiplication * other.FactorMultiplication;
            FactorAddition += other.FactorAddition;
            Addition += other.Addition;
            OnTop += other.OnTop;
            FactorAdditionMultiplication += other.FactorAdditionMultiplication;
            FactorAdditionMultiplicationTarget += other.FactorAdditionMultiplicationTarget;
        }

        /// <summary>
        /// Rounds half away from zero: 2.5 becomes 3 and -2.5 becomes -3.
        /// </summary>
        public int ApplyTo(int value)
        {
            double number = ApplyTo((double) value);
            return (int) System.Math.Round(number, System.MidpointRounding.AwayFromZero);
        }

        /// <summary>
        /// Example: value 100, Addition 10, FactorAddition 0.2, FactorAdditionMultiplicationTarget
        /// 0.1, FactorAdditionMultiplication 0.5, FactorMultiplication 2 and OnTop 5. This gives
        /// 110, then 110 * 1.35 = 148.5, then 297, then 302.
        /// </summary>
        public double ApplyTo(double value)
        {
            double baseValue = value;
            baseValue += Addition;
            baseValue *= 1 + FactorAddition + FactorAdditionMultiplicationTarget * (1 + FactorAdditionMultiplication);
            baseValue *= FactorMultiplication;
            baseValue += OnTop;
            return baseValue;
        }
        
        /// <summary>
        /// Each modifier joins one stage of ApplyTo: ModAddition beside Addition, ModFactorAddition
        /// inside the factor sum, ModFactorMultiplication beside FactorMultiplication and ModOnTop
        /// beside OnTop. With the defaults the result equals ApplyTo.
        /// </summary>
        private double ApplyToWithModificatons(double value, double ModAddition = 0, double ModFactorAddition = 0, double ModFactorMultiplication = 1, double ModOnTop = 0)
        {
            double baseValue = value;
            baseValue += Addition + ModAddition;
            baseValue *= 1 + FactorAddition + FactorAdditionMultiplicationTarget * (1 + FactorAdditionMultiplication) + ModFactorAddition;
            baseValue *= FactorMultiplication * ModFactorMultiplication;
            baseValue += OnTop + ModOnTop;
            return baseValue;
        }

        public long ApplyToWithModificatons(long value, double ModAddition = 0, double ModFactorAddition = 0, double ModFactorMultiplication = 1,
            double ModOnTop = 0)
        {
            double number = ApplyToWithModificatons((double) value, ModAddition, ModFactorAddition, ModFactorMultiplication, ModOnTop);
            return (long)System.Math.Round(number, System.MidpointRounding.AwayFromZero);
        }
        
        public int ApplyToWithModificatons(int value, double ModAddition = 0, double ModFactorAddition = 0, double ModFactorMultiplication = 1, double ModOnTop = 0)
        {
            double number = ApplyToWithModificatons((double) value, ModAddition, ModFactorAddition, ModFactorMultiplication, ModOnTop);
            return (int) System.Math.Round(number, System.MidpointRounding.AwayFromZero);
        }

        public override string ToString()
        {
            return "Buff(" + Version + ")[Addition:" + Addition + ", Factor-Addition:" + FactorAddition +
                   ", Factor-Multiplication:" + FactorMultiplication + ", OnTop:" + OnTop + ", FactorAdditionMultiplication" +  FactorAdditionMultiplication
                   + ", FactorAdditionMultiplicationTarget" +  FactorAdditionMultiplicationTarget + "]";
        }
    }
}
