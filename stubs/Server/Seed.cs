// Stand-in for the app's REST server: the plain lookups a new server must have before any company exists
// (countries with their cities and time zones, currencies, kinds of business, units of measure).
using System.Text.Json.Nodes;

namespace LorroTix.Server;

public static class Seed
{
    static readonly (string Code, string Name, string Symbol)[] Currencies =
    {
        ("PKR", "Pakistani Rupee", "Rs"), ("USD", "US Dollar", "$"), ("EUR", "Euro", "€"), ("GBP", "Pound Sterling", "£"),
        ("AED", "UAE Dirham", "AED"), ("SAR", "Saudi Riyal", "SAR"), ("INR", "Indian Rupee", "₹"), ("CAD", "Canadian Dollar", "C$"),
    };

    // Country, currency code, cities, time zones (name, UTC offset in minutes).
    static readonly (string Name, string Currency, string[] Cities, (string, int)[] Zones)[] Countries =
    {
        ("Pakistan", "PKR", new[] { "Karachi", "Lahore", "Islamabad", "Faisalabad" }, new[] { ("Asia/Karachi", 300) }),
        ("United States", "USD", new[] { "New York", "Chicago", "Los Angeles" }, new[] { ("America/New_York", -300), ("America/Chicago", -360), ("America/Los_Angeles", -480) }),
        ("United Kingdom", "GBP", new[] { "London", "Manchester" }, new[] { ("Europe/London", 0) }),
        ("Germany", "EUR", new[] { "Berlin", "Hamburg", "Munich" }, new[] { ("Europe/Berlin", 60) }),
        ("United Arab Emirates", "AED", new[] { "Dubai", "Abu Dhabi" }, new[] { ("Asia/Dubai", 240) }),
        ("Saudi Arabia", "SAR", new[] { "Riyadh", "Jeddah" }, new[] { ("Asia/Riyadh", 180) }),
        ("India", "INR", new[] { "Mumbai", "Delhi" }, new[] { ("Asia/Kolkata", 330) }),
        ("Canada", "CAD", new[] { "Toronto", "Vancouver" }, new[] { ("America/Toronto", -300), ("America/Vancouver", -480) }),
    };

    static readonly string[] Businesses = { "Retail", "Wholesale and distribution", "Manufacturing", "Services", "Trading" };

    static readonly (string Name, string Symbol)[] Units =
        { ("Piece", "pcs"), ("Kilogram", "kg"), ("Gram", "g"), ("Litre", "l"), ("Metre", "m"), ("Box", "box"), ("Dozen", "dz") };

    public static void Lookups(Store s)
    {
        foreach (var (code, name, symbol) in Currencies)
            s.Add(s.For("", "currencies"), Json.Obj(("Code", code), ("Name", name), ("Symbol", symbol), ("IsDefault", code == "PKR")));
        foreach (var (name, currency, cities, zones) in Countries)
        {
            var currencyId = Json.Int(s.For("", "currencies").Rows.First(r => Json.Str(r, "Code") == currency), "Id");
            var country = s.Add(s.For("", "countries"), Json.Obj(("Name", name), ("CurrencyId", currencyId), ("IsDefault", name == "Pakistan")));
            var id = Json.Int(country, "Id");
            foreach (var city in cities)
                s.Add(s.For("", "cities"), Json.Obj(("Name", city), ("CountryId", id), ("IsDefault", city == cities[0])));
            foreach (var (zone, offset) in zones)
                s.Add(s.For("", "timezones"), Json.Obj(("Name", zone), ("NameOffset", $"(UTC{(offset < 0 ? "-" : "+")}{Math.Abs(offset) / 60:00}:{Math.Abs(offset) % 60:00}) {zone}"),
                    ("CountryId", id), ("offsetInMinutes", offset)));
        }
        foreach (var b in Businesses) s.Add(s.For("", "businesses"), Json.Obj(("Name", b)));
        foreach (var (name, symbol) in Units) s.Add(s.For("", "units"), Json.Obj(("Name", name), ("Symbol", symbol), ("Active", true)));
    }
}
