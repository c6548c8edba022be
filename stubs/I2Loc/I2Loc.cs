// Stand-in for the I2 Localization plug-in: the scripts import its namespace I2.Loc and use nothing from it.
namespace I2.Loc {
}
