/*
 * Named padding choices for a page: none, page, header or body.
 */
namespace ArtistAssistant.App.Controls;

public enum PagePadding
{
    None = 0,
    Page = 1,
    Header = 2,
    Body = 3,
}
