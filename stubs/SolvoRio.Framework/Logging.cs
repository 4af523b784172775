// Stand-in for the SolvoRio.Framework logging library, which no package registry serves:
// each error is written as one line to standard error.
using System;

namespace SolvoRio.Framework.Logging
{
    public interface ILogHelper
    {
        void Error(string category, string code, int level, string source, Exception ex);
    }

    public class BSLogHelper : ILogHelper
    {
        private static readonly BSLogHelper _instance = new BSLogHelper();

        public static BSLogHelper Instance
        {
            get { return _instance; }
        }

        public void Error(string category, string code, int level, string source, Exception ex)
        {
            Console.Error.WriteLine("{0} {1} [{2}] {3}: {4}", category, code, level, source, ex.Message);
        }
    }
}
