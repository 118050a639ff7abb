/*
 * Characters NameHelper.IsAllowed rejects in names, tags and folder paths.
 */
namespace VelriTro.Storage.Contract.Constant
{
    public class CharacterClass
    {
        public CharacterClass() { }

        public static readonly char[] PathCharacters = new[] { '|', '#', '{', '}', '[', ']' };
    }
}
