using System.Collections.Generic;

namespace Com.TalmeRex.Launcher.WinX.FileExplorer
{
    /// <summary>
    /// Back and forward history of one folder window, as in a browser: a new step drops every
    /// step ahead of the current one.
    /// </summary>
    public class NavigationManager
    {
        private readonly List<NavigationStep> steps = new List<NavigationStep>();

        /// <summary>
        /// Index of the current step in steps; -1 while the history is empty.
        /// </summary>
        private int currentIndex = -1;

        public bool CanMoveBack => currentIndex > 0;

        public bool CanMoveForward => currentIndex < steps.Count - 1;

        public void AddNavigationStep(NavigationStep navigationStep)
        {
            if (navigationStep == null)
            {
                return;
            }

            if (CanMoveForward)
            {
                steps.RemoveRange(currentIndex + 1, steps.Count - currentIndex - 1);
            }

            steps.Add(navigationStep);
            currentIndex = steps.Count - 1;
        }

        /// <summary>
        /// Returns the previous step and makes it current, or null at the start of the history.
        /// </summary>
        public NavigationStep MoveBack()
        {
            if (!CanMoveBack)
            {
                return null;
            }

            currentIndex--;
            return steps[currentIndex];
        }

        /// <summary>
        /// Returns the next step and makes it current, or null at the end of the history.
        /// </summary>
        public NavigationStep MoveForward()
        {
            if (!CanMoveForward)
            {
                return null;
            }

            currentIndex++;
            return steps[currentIndex];
        }
    }
}
