// Stand-in for Prime31's StoreKitTransaction (iOS StoreKit): only its name is used here, as a handler's parameter type.
public class StoreKitTransaction
{
}
