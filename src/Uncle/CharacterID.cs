/*
 * Identifies a character; CharacterDisplayer keeps one to pick whom it shows.
 */
namespace Uncle
{
    public enum CharacterID
    {
        Solo,
        Kuryakin
    }
}
