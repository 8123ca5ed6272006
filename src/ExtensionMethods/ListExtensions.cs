/*
 * Extension ForEach that runs the action on each list element by index, throwing
 * ArgumentNullException when the action is null.
 */
using System;
using System.Collections.Generic;

namespace DateExtractor.ExtensionMethods
{
    static internal class ListExtensions
    {
        public static void ForEach<T>(this List<T> list, Action<T> action)
        {
            if (action == null)
            {
                throw new ArgumentNullException("Action cannot be null");
            }
            // Count is read on every iteration, so elements appended by the action are visited
            // too.
            for (var i = 0; i < list.Count; i++)
            {
                action(list[i]);
            }
        }
    }
}
