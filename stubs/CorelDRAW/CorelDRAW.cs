// Stand-in for the CorelDRAW and PHOTO-PAINT type libraries: the host programs' Application objects
// (reached through COM by CLSID) and their active document's full file name.
namespace CorelDRAW
{
    public interface Application
    {
        Document ActiveDocument { get; }
    }

    public interface Document
    {
        string FullFileName { get; }
    }
}

namespace PHOTOPAINT
{
    public interface Application
    {
        Document ActiveDocument { get; }
    }

    public interface Document
    {
        string FullFileName { get; }
    }
}
