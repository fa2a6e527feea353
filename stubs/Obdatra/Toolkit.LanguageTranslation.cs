// Stand-in for the product's Torrimex.Toolkit.LanguageTranslation. It has no translation table,
// so every text stays as given.
namespace Torrimex.Toolkit.LanguageTranslation
{
    public static class LT
    {
        public static string Get(string text)
        {
            return text;
        }
    }
}
