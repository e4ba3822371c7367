/*
 * Job kinds for linked folders: link is 0 and unlink is 1.
 */
namespace teldeRa
{
    public enum LINKED_FOLDER_JOBTYPE
    {
        LINK_FOLDER = 0,
        UNLINK_FOLDER,
    }
}
