/*
 * Builds a friend entry whose display name is attributed text with the first name in bold, plus
 * the friend flag and the id as a string.
 */
using System.Collections.Generic;

namespace HotspotShared
{
    public class FriendPresModel
    {
        public FriendPresModel(UserJsonModel json, bool isFriend)
        {
            // The +1 counts the joining space. For a 3-letter first and last name, the full name
            // is 7 characters long, the bold range is 0 to 4 (first name and space) and the
            // regular range is 4 to 7.
            var firstLength = json.first_name.Length + 1;
            var fullName = json.first_name + " " + json.last_name;
            UserName = new AttributedText(fullName) { Attributes = new List<TextAttribute> { new TextAttribute {IsBold = true, StartIndex = 0, EndIndex = firstLength}, new TextAttribute {IsBold = false, StartIndex = firstLength, EndIndex = fullName.Length}} };
            IsFriend = isFriend;
            Id = json.id.ToString();
        }

        public AttributedText UserName { get; private set; }

        public bool IsFriend { get; set; }

        public string Id { get; private set; }
    }
}
