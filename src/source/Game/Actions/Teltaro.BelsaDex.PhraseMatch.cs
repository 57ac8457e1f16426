// Imported by the quote card, rate app and remaining moves/time actions; nothing in it is used.
namespace Teltaro.BelsaDex.PhraseMatch
{
}
