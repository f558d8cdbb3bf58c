// The repeat interval of a notification is the own enum of the same five units kept under the
// plugin's namespace.
global using NotificationInterval = Area730.Notifications.IOS.IntervalUnits;
