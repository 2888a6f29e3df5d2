/*
 * Declares the predicate ZipHelper calls to decide which file and directory paths to include.
 */
using System.Xml.Serialization;
using System.Transactions;
using ChinhDo.Transactions;

namespace Zenvarel.General.Util
{
    public delegate bool FileFilterDelegate(string sFileName);

}
