/*
 * Empty base type for purchase receipts; iOSReceipt extends it.
 */
using Newtonsoft.Json;


public class Receipt{

}
