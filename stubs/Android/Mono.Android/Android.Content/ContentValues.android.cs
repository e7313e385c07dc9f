// Stand-in of Mono.Android: Android.Content.ContentValues (owned by the "core" helper). This empty part only
// lets ContentResolver.Insert/Update name the type; ContentResolver reads the values by reflection
// (a KeySet()/Get(string) pair, or a dictionary field) so it does not depend on core's member names.
namespace Android.Content
{
    public partial class ContentValues
    {
    }
}
