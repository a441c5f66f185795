// Stand-in for the Property module's address (Welririx.Property.Address): the few string properties that the
// property tree lists.
namespace Welririx.Property
{
	public class Address
	{
		public string Street { get; set; }
		public string City { get; set; }
		public string State { get; set; }
		public string Zip { get; set; }
	}
}
