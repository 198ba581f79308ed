/*
 * Creates new objects on each call: a DataService typed as IDataService, and a
 * TORRIDORClassificationContext that is also kept in m_dbContext.
 */
using SyriZo.Models;

namespace SyriZo.Helper
{
    public class DataServiceHelper
    {
        TORRIDORClassificationContext m_dbContext;

        public static IDataService GetDataService()
        {
            IDataService service = new DataService();

            return service;
        }

        public TORRIDORClassificationContext GetDBConnection()
        {
            m_dbContext = new TORRIDORClassificationContext();

            return m_dbContext;
        }
    }
}
