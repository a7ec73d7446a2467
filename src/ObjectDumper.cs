/*
 * Builds an indented text tree of an object by recursion, for log messages. Dump starts Write at
 * level 0. Write prints leaf values with ToString. For any IEnumerable it lists each item on its
 * own line after "- ". For other objects it lists each public instance field and each readable
 * property without index parameters as "Name: value". Each level adds one more run of indentSize
 * indentChar characters.
 */
using System.Collections;
using System.Reflection;
using System.Text;

namespace PELSALIA.AoK
{
    /// <summary>
    /// Writes an object's public fields and properties as indented text for log messages, down to
    /// the given depth.
    /// </summary>
    public static class ObjectDumper
    {
        public static string Dump(object value, int depth, int indentSize, char indentChar)
        {
            var builder = new StringBuilder();
            Write(builder, value, depth, 0, indentSize, indentChar);
            return builder.ToString();
        }

        static void Write(StringBuilder builder, object value, int depth, int level, int indentSize, char indentChar)
        {
            // Strings are tested before IEnumerable, so they print whole and not char by char.
            // Once level reaches depth, complex objects also fall back to ToString, so depth 0
            // prints only value.ToString().
            if (value == null || value is string || value.GetType().IsPrimitive || value.GetType().IsEnum || level >= depth)
            {
                builder.Append(value == null ? "null" : value.ToString());
                return;
            }

            builder.Append(value.GetType().Name);
            // With indentSize 2, the root's children are indented 2 characters and their children
            // 4.
            string indent = new string(indentChar, (level + 1) * indentSize);
            if (value is IEnumerable enumerable)
            {
                foreach (object item in enumerable)
                {
                    builder.Append('\n').Append(indent).Append("- ");
                    Write(builder, item, depth, level + 1, indentSize, indentChar);
                }

                // A collection prints only its items, never its own members such as Count.
                return;
            }

            foreach (MemberInfo member in value.GetType().GetMembers(BindingFlags.Public | BindingFlags.Instance))
            {
                object memberValue;
                if (member is FieldInfo field)
                {
                    memberValue = field.GetValue(value);
                }
                else if (member is PropertyInfo property && property.CanRead && property.GetIndexParameters().Length == 0)
                {
                    try
                    {
                        memberValue = property.GetValue(value);
                    }
                    catch (TargetInvocationException e)
                    {
                        // A getter that throws prints its exception message and the dump goes on;
                        // with no inner exception the value prints as null.
                        memberValue = e.InnerException?.Message;
                    }
                }
                else
                {
                    continue;
                }

                builder.Append('\n').Append(indent).Append(member.Name).Append(": ");
                Write(builder, memberValue, depth, level + 1, indentSize, indentChar);
            }
        }
    }
}
