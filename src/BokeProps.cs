/*
 * Finds the apartment with matching settings, then its first SearchableProps child with matching
 * settings, and calls TryToBroke on that prop. A missing apartment or prop makes the action do
 * nothing.
 */
using System.Linq;

public class BokeProps : QuestAction
{
    public ApartmentSettings apartment;
    public PropsSettings props;

    public override void Run()
    {
        var app = Apartment.GetAllApartments().FirstOrDefault(a => a.m_Settings.Equals(apartment));

        if (app != null)
        {
            var prop = app.GetComponentsInChildren<SearchableProps>().FirstOrDefault(s => s.m_Settings.Equals(props));
            if (prop != null)
            {
                prop.TryToBroke();
            }
        }
    }
}
