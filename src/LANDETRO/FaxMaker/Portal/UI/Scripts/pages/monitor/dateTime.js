// The local date and time of a date as the portal's JSON answers give it: "/Date(milliseconds)/".
function formatDateTime(value) {
    return new Date(parseInt(value.substr(6), 10)).toLocaleString();
}
