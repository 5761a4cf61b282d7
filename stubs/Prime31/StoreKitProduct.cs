// Stand-in for Prime31's StoreKitProduct (iOS StoreKit): only its name is used here, as a handler's parameter type.
public class StoreKitProduct
{
}
