/*
 * Identifies which cloud connector handles linked folders; values start at 1.
 */
namespace teldeRa
{
    public enum LinkFolderConnectorEnum
    {
        ClouddaldaTia = 1,

        CloudEM = 2
    }
}
