/*
 * Turns a flat list of sync actions into a smaller top-level list by attaching dependent actions
 * to the action they must follow or precede. LinkActions first indexes every action by path depth,
 * then nests create actions under the create action of their parent path, and links child actions
 * to delete-directory style actions one level up; the moved-file step passes the list through
 * unchanged. The depth index is built once from the full list, so lookups still find parents that
 * are themselves already nested under others.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IO;

namespace SyncLib.Client.Syncing
{

    public static class SyncHandlerActionLinker
    {
        public static List<ISyncHandleAction> LinkActions(List<ISyncHandleAction> actions)
        {
            var hierarchies = GetHierarchyLists(actions);

            var actionsWithNewDirLinked = LinkNewDirectoryAndNewFileActions(actions, hierarchies);

            var actionsWithMovedFilesLinked = LinkMovedFileActions(actionsWithNewDirLinked, hierarchies);

            var actionsWithDelDirLinked = LinkDeleteDirectoryActions(actionsWithMovedFilesLinked, hierarchies);

            return actionsWithDelDirLinked;
        }

        public static List<ISyncHandleAction> LinkNewDirectoryAndNewFileActions(List<ISyncHandleAction> actions, Dictionary<int, Dictionary<string, ISyncHandleAction>> hierarchies)
        {
            foreach (var action in actions)
            {
                if (action is CreateDirectorySyncHandleAction || action is CreateFileSyncHandleAction)
                {
                    var curDirAction = action as IDirectorySyncHandleAction;
                    var level = GetHierarchyLevel(action);

                    // The parent must sit exactly one level up and its Path must equal this
                    // event's Parent string exactly, since the dictionary compares keys ordinally.
                    if (hierarchies.ContainsKey(level - 1) && hierarchies[level - 1].TryGetValue(curDirAction.Handler.CompareEvent.Event.Parent, out var possibleParent))
                    {
                        possibleParent.LinkToParent(curDirAction);
                        continue;
                    }



                }
            }

            // Actions marked Linked by LinkToParent are now reachable through their parent and are
            // left out.
            return actions.Where(action => !action.Linked).ToList();
        }

        public static List<ISyncHandleAction> LinkMovedFileActions(List<ISyncHandleAction> actions, Dictionary<int, Dictionary<string, ISyncHandleAction>> hierarchies)
        {
            return actions;
        }

        public static List<ISyncHandleAction> LinkDeleteDirectoryActions(List<ISyncHandleAction> actions, Dictionary<int, Dictionary<string, ISyncHandleAction>> hierarchies)
        {
            foreach (var action in actions)
            {
                if (action is ISyncHandleActionAfterChildren)
                {
                    var delDirAction = action as ISyncHandleActionAfterChildren;
                    var level = GetHierarchyLevel(action);

                    if (hierarchies.ContainsKey(level + 1))
                    {
                        // Children are the BeforeParent actions one level down whose Parent equals
                        // this action's Path.
                        var childActions = hierarchies[level + 1].Values.Where(childAction => childAction.Handler.CompareEvent.Event.Parent == delDirAction.Handler.CompareEvent.Event.Path && childAction is ISyncHandleActionBeforeParent).Select(childAction => childAction as ISyncHandleActionBeforeParent).ToList();
                        childActions.ForEach(child => delDirAction.LinkChild(child));
                    }

                }
            }

            return actions.Where(action => !action.Linked).ToList();
        }

        /// <summary>
        /// Groups actions by depth and then by Path; two actions with the same Path make
        /// Dictionary.Add throw ArgumentException.
        /// </summary>
        private static Dictionary<int, Dictionary<string, ISyncHandleAction>> GetHierarchyLists(List<ISyncHandleAction> actions)
        {
            var hierarchies = new Dictionary<int, Dictionary<string, ISyncHandleAction>>();

            foreach (var action in actions)
            {
                var level = GetHierarchyLevel(action);

                if (hierarchies.ContainsKey(level) == false)
                {
                    hierarchies.Add(level, new Dictionary<string, ISyncHandleAction>());
                    hierarchies[level].Add(action.Handler.CompareEvent.Event.Path, action);
                }
                else
                {
                    hierarchies[level].Add(action.Handler.CompareEvent.Event.Path, action);
                }
            }

            return hierarchies;
        }

        /// <summary>
        /// Counts both kinds of slash and ignores one trailing separator: "a/b/c.txt" gives 2,
        /// "a/b/" gives 1, and a bare name gives 0.
        /// </summary>
        private static int GetHierarchyLevel(ISyncHandleAction action)
        {
            var result = action.Handler.CompareEvent.Event.Path.Count(x => x == '\\' || x == '/');

            if (result > 0)
            {
                if (action.Handler.CompareEvent.Event.Path.EndsWith(@"\", StringComparison.Ordinal) || action.Handler.CompareEvent.Event.Path.EndsWith("/", StringComparison.Ordinal))
                {
                    result -= 1;
                }
            }

            return result;
        }
    }

    
}
