/*
 * Data holders for an event banner's time window, position, activation flag and link.
 */
using LitJson;

public class EventBannerInfo
{
	public int id;
	public long startTime;
	public long endTime;
	public int position;
	public int activate;
	public EventBannerLink link;
}

public class EventBannerLink
{
	public string linkType;
	public string linkValue;
	public string imagePath;
}
