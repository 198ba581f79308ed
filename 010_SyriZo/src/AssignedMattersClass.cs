/*
 * Caches the assigned matter list in a static field and fetches it from the data service on the
 * first read. Assigning null through the setter makes the next read fetch it again.
 */
using SyriZo.Helper;
using System.Collections.Generic;

namespace SyriZo
{
    public static class AssignedMattersClass
    {
        private static List<int> assignedMattersList;

        public static List<int> AssignedMattersList
        {
            get
            {
                if(assignedMattersList == null)
                {
                    assignedMattersList = DataServiceHelper.GetDataService().GetAssignedMatterList();
                }
                return assignedMattersList;
            }
            set
            {
                assignedMattersList = value;
            }
        }
    }
}
