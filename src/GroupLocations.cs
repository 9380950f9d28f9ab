/// <summary>
/// Fixed list of group location names, starting with "INTERNATIONAL" and then ten countries.
/// </summary>
public class GroupLocations
{
    public static string[] Locations = { "INTERNATIONAL", "UNITED KINGDOM", 
                                      "FRANCE", "ITALY", "GERMANY", 
                                      "SPAIN", "TURKEY", "BRAZIL", 
                                      "CHINA", "RUSSIA", "TAIWAN" };
}
